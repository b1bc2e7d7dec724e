/*
 * Shows one car prefab at a time under a scene object named carPos, loaded from Resources by name,
 * and saves screenshots at twice the screen size. The Space key saves an image, and the Right
 * Arrow key cycles to the next car, replacing the previous one. The screenshot path also runs from
 * OnPostRender when its flag is set.
 */
using UnityEngine;

public class Studio : MonoBehaviour
{
    public string[] cars;
    /// <summary>
    /// Index into cars; must be valid when Start runs.
    /// </summary>
    public int current;

    GameObject carGO;
    bool takeScreen;

    void Start()
    {
        show();
    }

    void show()
    {
        if (carGO != null)
        {
            Destroy(carGO);
        }

        // The prefab path is "Cars/" plus the name, and the prefab needs a CarController whose
        // shadow object is hidden for the shot.
        carGO = (GameObject)Instantiate(Resources.Load("Cars/" + cars[current]));
        CarController carController = carGO.GetComponent<CarController>();

        carController.shadowTransform.gameObject.SetActive(false);
        carGO.transform.SetParent(GameObject.Find("carPos").transform);
        carGO.transform.localPosition = Vector3.zero;
        carGO.transform.localEulerAngles = Vector3.zero;
    }

    void LateUpdate()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            takeScreenShot();
        }
        
        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            // Wraps past the end: with 3 cars, index 2 goes back to 0.
            current = (current + 1) % cars.Length;
            show();
        }
    }

    /// <summary>
    /// Renders the main camera once into a double-size render texture with 8x antialiasing and
    /// reads it into a texture. It then restores the camera and active render texture and writes a
    /// PNG named ScreenShot.png relative to the working directory, replacing any earlier one.
    /// </summary>
    void takeScreenShot()
    {
        RenderTexture rt = new RenderTexture(Screen.width * 2, Screen.height * 2, 32, RenderTextureFormat.ARGB32);
        rt.antiAliasing = 8;
        Camera.main.targetTexture = rt;
        Camera.main.Render();

        RenderTexture.active = rt;

        Texture2D img = new Texture2D(Screen.width * 2, Screen.height * 2, TextureFormat.ARGB32, false);
        img.ReadPixels(new Rect(0, 0, Screen.width * 2, Screen.height * 2), 0, 0, false);
        img.Apply();

        RenderTexture.active = null;

        Camera.main.targetTexture = null;
        Destroy(rt);

        byte[] byteArray = img.EncodeToPNG();
        Destroy(img);
        System.IO.File.WriteAllBytes("ScreenShot.png", byteArray);
        Debug.Log("ScreenShot saved to Project folder (ScreenShot.png)");
    }

    /// <summary>
    /// Runs one queued screenshot after the camera renders, clearing the flag first so it runs only
    /// once.
    /// </summary>
    void OnPostRender()
    {
        if (takeScreen)
        {
            takeScreen = false;
            takeScreenShot();
        }
    }
}
