/*
 * Shows an averaged frame rate on a Text on the same object, refreshed every updateInterval
 * seconds and coloured by speed. Without a Text it turns itself off in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private float accum = 0;

    private int frames = 0;

    private float timeleft;

    private Text label;

    private void Start()
    {
        if (!GetComponent<Text>())
        {
            enabled = false;
            return;
        }

        label = GetComponent<Text>();
        timeleft = updateInterval;
    }

    private void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds each frame's instant rate, scaled by timeScale; with timeScale 0 every frame adds 0
        // and the display reads 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // Mean of the per-frame rates: 30 frames at 1/60 s each add up to 1800, and 1800/30
            // gives 60.
            float fps = accum / frames;
            label.text = ((int)fps).ToString() + " fps";

            // Below 10 shows red, 10 up to 30 yellow, and 30 or more green.
            if (fps < 10)
                label.color = Color.red;
            else
                if (fps < 30)
                label.color = Color.yellow;
            else
                label.color = Color.green;


            // Starts a fresh interval by resetting the timer, sum and frame count.
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
