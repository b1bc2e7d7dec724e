using UnityEngine;

/// <summary>
/// The garage camera: goes to the child of positions named after the camera type, and lets ViewCamera
/// orbit the car only in the VIEW type.
/// </summary>
public class GarageCameraController : MonoBehaviour
{
	public Transform positions;
	public ViewCamera viewCamera;

	public void SetCameraType(CameraType type)
	{
		viewCamera.enabled = type == CameraType.VIEW;
		Transform target = positions.Find(type.ToString());
		transform.position = target.position;
		transform.rotation = target.rotation;
	}
}
