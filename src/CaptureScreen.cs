/*
 * Saves a PNG of the screen every frame while recording is on, or only once per start when
 * captureOneShot is set. The R key toggles recording; while it is on, Time.captureFramerate is 60,
 * so game time advances exactly 1/60 s per frame however slow the saving is. The file counter is
 * stored in PlayerPrefs, so numbering continues across runs.
 */
using UnityEngine;

public class CaptureScreen : MonoBehaviour
{
    private void Start()
    {
        if (this.startOnPlay)
        {
            Time.captureFramerate = 60;
        }
        else
        {
            Time.captureFramerate = 0;
        }
        this.screenshotId = PlayerPrefs.GetInt("screenshotID", 0);
    }

    private void Update()
    {
        if (this.startOnPlay)
        {
            // Starts this frame's capture; the file becomes savePath/fileName-id.png.
            base.StartCoroutine(this.TakeScreenshot(this.savePath, this.fileName + "-" + this.screenshotId.ToString()));
            this.screenshotId++;
            PlayerPrefs.SetInt("screenshotID", this.screenshotId);
            if (this.captureOneShot)
            {
                this.startOnPlay = false;
            }
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            this.startOnPlay = !this.startOnPlay;
            if (this.startOnPlay)
            {
                Time.captureFramerate = 60;
                return;
            }
            Time.captureFramerate = 0;
        }
    }

    private System.Collections.IEnumerator TakeScreenshot(string savePath, string fileName)
    {
        // Waits for the end of the frame so the rendered image is complete before ReadPixels
        // copies it.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, this.transparent ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
        tex.Apply();
        byte[] screenshot = ImageConversion.EncodeToPNG(tex);
        Object.Destroy(tex);
        System.IO.File.WriteAllBytes(savePath + "/" + fileName + ".png", screenshot);
    }

    public bool transparent;

    public bool startOnPlay = true;

    public bool captureOneShot = true;

    public string savePath;

    public string fileName;

    private int screenshotId;
}
