/*
 * Moves the wheel sideways to 30% across the camera's view, keeping its height and depth.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour {
    public Transform wheelTransform;
    private void Start() {
        var pos = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.3f, 0, wheelTransform.localPosition.z));
        wheelTransform.position = new Vector3(pos.x, wheelTransform.position.y, wheelTransform.position.z);
    }
}
