using UnityEngine;

/// <summary>
/// The driver figure seated in a car; CarController.SetRider and the test scenes hand it the
/// car's pivots. Its pose is not rebuilt.
/// </summary>
public class RiderController : MonoBehaviour
{
	public CarController carController;
	public Transform pelvisPivot;
	public Transform spinePivot;
	public Transform leftFootPivot;
	public Transform rightFootPivot;
	public Transform lookatPivot;
	public Transform camPivot;
	public Transform riderPelvis;
	public Transform leftHand;
	public Transform rightHand;
	public bool editMode;
}
