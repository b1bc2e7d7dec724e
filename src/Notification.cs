/*
 * Pulses a UI element by bouncing a timer between 0.5 and 1.0 in real seconds and scaling its
 * RectTransform evenly from that timer each frame.
 */
using UnityEngine;

public class Notification : MonoBehaviour {

	private RectTransform myTransform;
	private float timer;
	private bool increase;

	// Use this for initialization
	void Start () {
		myTransform = gameObject.GetComponent<RectTransform>();
		timer = 0.5f;
		increase = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (increase) {
			timer += Time.deltaTime;
			if (timer > 1.0f) {
				timer = 1.0f;
				increase = false;
			}
		} else {
			timer -= Time.deltaTime;
			if (timer < 0.5f) {
				timer = 0.5f;
				increase = true;
			}
		}

		// A timer of 0.5 gives a scale of about 0.98 and 1.0 gives about 1.34, so the element
		// swells above its normal size.
		float scale = Mathf.Sin(timer) + 0.5f;

		myTransform.localScale = new Vector3(scale, scale, scale);
	}
}
