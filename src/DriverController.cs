using UnityEngine;

public class DriverController : MonoBehaviour
{
    public Transform leftArmTransform;
    public Transform rightArmTransform;

    // Start is called before the first frame update
    private void Start()
    {
        leftArmTransform.position = GameObject.Find("locator_left").transform.position;
        leftArmTransform.rotation = GameObject.Find("locator_left").transform.rotation;
        rightArmTransform.position = GameObject.Find("locator_right").transform.position;
        rightArmTransform.rotation = GameObject.Find("locator_right").transform.rotation;
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
