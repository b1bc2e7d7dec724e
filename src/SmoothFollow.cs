/*
 * Runs after each frame's movement to ease the camera toward a point behind and above the target,
 * turning only about the vertical axis, then aims the camera at the target.
 */
using System;
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{

	// The target we are following
	public Transform target;
	// The distance in the x-z plane to the target
	public float distance = 10.0f;
	// the height we want the camera to be above the target
	public float height = 5.0f;

	/// <summary>
	/// Damping values are rates per second: times deltaTime they give the share of the gap closed
	/// each frame, so 2 at 60 fps closes about 3%.
	/// </summary>
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	
	void LateUpdate ()
	{

		// Calculate the current rotation angles
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		var targetPos = target.position;
		// The camera steps back along the damped heading, not the target's own facing, so it
		// swings round gradually when the target turns.
		targetPos -= (currentRotation * Vector3.forward) * distance;
		// At 60 fps this lerp closes half the remaining gap each frame. Below 30 fps the factor
		// passes 1, and the camera jumps straight to the point.
		transform.position = Vector3.Lerp(transform.position,new Vector3(targetPos.x, currentHeight, targetPos.z),Time.deltaTime*30);
		
		// Always look at the target
		transform.LookAt(target);
	}
}
