/*
 * Shows the chosen bike on a garage road: it spawns the bike prefab, rolls it toward the camera,
 * then drives it away. ChangeCar places the bike at a fixed start point, ShowMoto resets it there
 * and starts the coming phase, and GoMoto switches to the going phase. Update eases the bike, its
 * body lean, the camera container and the rider's look target toward fixed points for the active
 * phase. Every frame it also tilts the orbit with the accelerometer.
 */
using UnityEngine;

public class RoadCameraController : MonoBehaviour
{
	public Transform roadCameraContainer;

	public Transform roadCameraOrbit;

	public Cubemap roadReflection;

	/// <summary>
	/// Per-frame lerp factor for the coming phase: at 60 fps t is about 0.083, so each frame covers
	/// roughly 8% of the remaining distance.
	/// </summary>
	private float animSpeed = 5f;

	[HideInInspector]
	public CarController currentCar;

	private GameObject rider;

	private RootMotion.FinalIK.BipedIK bipedIK;

	private RiderController riderController;

	/// <summary>
	/// Only one phase is set at a time, because ShowMoto, GoMoto and ChangeCar each clear the other
	/// flag.
	/// </summary>
	private bool coming;
	private bool going;
	/// <summary>
	/// Seconds since GoMoto was called; this drives the lerp factor of the going phase.
	/// </summary>
	private float totalTime;

	private void Start()
	{
		ChangeCar (AllCarsController.currentCarId);

		ShowMoto ();

		Shader.WarmupAllShaders ();
	}

	public void ChangeCar(string carModel)
	{
		// Both phases stop here so that Update leaves the bike alone while it is replaced; the new
		// bike waits at the start point until ShowMoto is called.
		coming = false;
		going = false;
		if (currentCar != null)
		{
			Destroy (currentCar.gameObject);
		}

		AllCarsController.currentCarId = carModel;
		// An empty id spawns no bike.
		if (AllCarsController.currentCarId != string.Empty)
		{
			// Loads the prefab named by the id from the Cars folder inside a Resources folder.
			GameObject carObject = Instantiate (Resources.Load("Cars/"+AllCarsController.currentCarId)) as GameObject;

			carObject.transform.SetParent (transform);

			currentCar = carObject.GetComponent<CarController> ();

			currentCar.carTransform.localPosition = new Vector3 (0.48f, 0.02f, -11.11f);
			currentCar.carTransform.localRotation = Quaternion.Euler (0,0,0);

			currentCar.SetMirrors (false);

			// This rider is kept so that Update can move its look-at pivot.
			riderController = currentCar.SetRider ();
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (coming)
		{
			float t = Time.deltaTime * animSpeed;
			// The position is taken before the move so the wheel spin matches this frame's travel.
			Vector3 from = currentCar.carTransform.localPosition;
			Vector3 positionTo = new Vector3 (4.25f, 0.7f, 9.2f);
			roadCameraContainer.localPosition = Vector3.Lerp (
				roadCameraContainer.localPosition,
				positionTo, t);


			currentCar.steeringAngle = Mathf.Lerp (currentCar.steeringAngle, 1, t);

			currentCar.carTransform.localPosition = Vector3.Lerp (currentCar.carTransform.localPosition, new Vector3(2.52f, 0.02f, 8.17f), t);
			currentCar.carTransform.localRotation = Quaternion.Lerp (currentCar.carTransform.localRotation, Quaternion.Euler(0,7.15f,0), t);	
			currentCar.bodyTransform.localRotation = Quaternion.Lerp (currentCar.bodyTransform.localRotation, Quaternion.Euler(0,-0.51f,-1), t);	

			riderController.lookatPivot.position = Vector3.Lerp(riderController.lookatPivot.position, new Vector3(roadCameraContainer.position.x, roadCameraContainer.position.y - 1f, roadCameraContainer.position.z + 2), t);

			// The wheels turn 120 degrees per unit moved: a 0.05 step turns them 6 degrees around
			// X.
			float deltaMoved = Vector3.Distance (from, currentCar.carTransform.localPosition) * 120f;
			currentCar.wheelContainers[0].Rotate (deltaMoved, 0, 0);
			currentCar.wheelContainers[1].Rotate (deltaMoved, 0, 0);

			// The phase ends on the camera's distance alone, so the bike may still be a little
			// short of its target.
			if (Vector3.Distance (roadCameraContainer.localPosition, positionTo) < 0.01f)
			{
				coming = false;
			}
		}

		if (going)
		{
			totalTime += Time.deltaTime;
			// The factor grows with time: 0.1 after 1 s and 1 after 10 s, at which point every
			// lerp snaps to its target.
			float t = totalTime/10f;
			Vector3 from = currentCar.carTransform.localPosition;
			roadCameraContainer.localPosition = Vector3.Lerp (
				roadCameraContainer.localPosition,
				new Vector3 (4.25f, 0.65f, 14.23f), t);


			currentCar.steeringAngle = Mathf.Lerp (currentCar.steeringAngle, 0, t);

			currentCar.carTransform.localPosition = Vector3.Lerp (currentCar.carTransform.localPosition, new Vector3(2.62f, 0.02f, 17.4f), t);
			currentCar.carTransform.localRotation = Quaternion.Lerp (currentCar.carTransform.localRotation, Quaternion.Euler(0,0,0), t);	
			currentCar.bodyTransform.localRotation = Quaternion.Lerp (currentCar.bodyTransform.localRotation, Quaternion.Euler(0,0,0), t);	

			riderController.lookatPivot.position = Vector3.Lerp(riderController.lookatPivot.position, new Vector3(roadCameraContainer.position.x, roadCameraContainer.position.y, roadCameraContainer.position.z + 20), t);

			float deltaMoved = Vector3.Distance (from, currentCar.carTransform.localPosition) * 120f;
			currentCar.wheelContainers[0].Rotate (deltaMoved, 0, 0);
			currentCar.wheelContainers[1].Rotate (deltaMoved, 0, 0);

			if (Vector3.Distance (roadCameraContainer.localPosition, new Vector3 (4.25f, 0.65f, 14.23f)) < 0.01f)
			{
				going = false;
			}
		}
			

		// Device tilt becomes camera tilt of up to 5 degrees per g on each axis: accelerometer y
		// turns around X, and x turns around Y.
		Vector3 pointerOffset = new Vector3 (-(Input.acceleration.y * 5), (Input.acceleration.x * 5), 0);
		roadCameraOrbit.localRotation = Quaternion.Lerp (roadCameraOrbit.localRotation, Quaternion.Euler (pointerOffset), Time.deltaTime * 20);
	}

	public void ShowMoto()
	{
		if (currentCar != null)
		{
			totalTime = 0f;
			currentCar.gameObject.SetActive (true);
			currentCar.currentSpeed = 150;
			currentCar.acceleration = 50;
			currentCar.steeringAngle = 0;
			currentCar.carTransform.localPosition = new Vector3 (0.48f, 0.02f, -11.11f);
			currentCar.carTransform.localRotation = Quaternion.Euler (0,0,0);	
			// The body starts leaned 15.77 degrees; the coming phase eases it toward -1.
			currentCar.bodyTransform.localRotation = Quaternion.Euler (0,0,15.77f);	
			currentCar.SetLights (true);
			roadCameraContainer.localPosition = new Vector3 (4.25f, 0.65f, 0.86f);
			// Sets the reflection cubemap for every shader that reads _ReflectionTex.
			Shader.SetGlobalTexture ("_ReflectionTex",roadReflection);
			going = false;
			coming = true;
		}
	}


	public void GoMoto()
	{
		if (currentCar != null)
		{
			totalTime = 0f;
			coming = false;
			going = true;
		}
	}

	public void HideMoto()
	{
		if (currentCar != null)
		{
			currentCar.gameObject.SetActive (false);
			currentCar.SetLights (false);
		}
	}

	private void OnEnable()
	{
		// The subscription lasts only while the object is enabled, so a disabled or destroyed
		// controller is never left on the static event.
		AllCarsController.carChanged += new AllCarsController.carChangedHandler(ChangeCar);
	}

	private void OnDisable()
	{
		AllCarsController.carChanged -= new AllCarsController.carChangedHandler(ChangeCar);
	}
}
