/*
 * Test scene setup that seats a rider on each active vehicle. Start sets the global shader
 * reflection and light values, loads the car's data and applies its saved color, decal and tires.
 * SetRider then spawns the rider prefab, wires its pivots and BipedIK targets to the car's marker
 * transforms, and parents the main camera to the car's camera pivot. Update passes the inspector's
 * steering and speed to the car once edit mode is off.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class Test : MonoBehaviour
{
	public Cubemap reflectionTexture;
	public bool motorLights;
	public bool trafficLights;
	public float steeringAngle;
	public float currentSpeed;

	CarController currentCar;
	BipedIK bipedIK;
	RiderController riderController;

	void Start ()
	{
		Shader.SetGlobalTexture("_ReflectionTex", reflectionTexture);
		Shader.SetGlobalTexture("_TrafficReflectionTex", reflectionTexture);
		// The booleans become 1 or 0 for the global shader floats.
		Shader.SetGlobalFloat("_Lights", motorLights ? 1.0f : 0.0f);
		Shader.SetGlobalFloat("_TrafficLights", trafficLights ? 1.0f : 0.0f);
		// Every active car gets a rider; the last one found stays in currentCar and ends up
		// holding the main camera.
		foreach (CarController car in GameObject.FindObjectsOfType<CarController>())
		{
			if (car.gameObject.activeSelf)
			{
				currentCar = car;
				// carData is set before the color, decal and tire calls, which read cachedCarData.
				currentCar.carData = AllCarsController.GetCarWithModel(currentCar.model);
				currentCar.SetLights (false);
				currentCar.SetMirrors (false);
				currentCar.SetBodyColor (currentCar.cachedCarData.currentBodyColor);
				currentCar.SetBodyDecal (currentCar.cachedCarData.currentBodyDecal);
				currentCar.SetTires (currentCar.cachedCarData.currentTire);
				SetRider ();
			}
		}
	}

	void SetRider()
	{
		// Loads the Rider prefab from a Resources folder; the cast requires the loaded asset to be
		// a GameObject.
		GameObject ridergo = (GameObject)Instantiate (Resources.Load ("Driver/Rider"));
		// The local transform is reset after parenting, so the rider sits at the body's origin.
		ridergo.transform.parent = currentCar.bodyTransform;
		ridergo.transform.localScale = Vector3.one;
		ridergo.transform.localPosition = Vector3.zero;
		ridergo.transform.localRotation = Quaternion.identity;
		riderController = ridergo.GetComponent<RiderController> ();
		riderController.carController = currentCar;
		riderController.pelvisPivot = currentCar.bodyTransform.Find ("pelvisPos");
		riderController.spinePivot = currentCar.bodyTransform.Find ("spineIK");
		riderController.leftFootPivot = currentCar.bodyTransform.Find ("leftFootIK");
		riderController.rightFootPivot = currentCar.bodyTransform.Find ("rightFootIK");
		riderController.lookatPivot = currentCar.bodyTransform.Find ("lookIK");
		riderController.camPivot = currentCar.camPivot;
		// Starts in edit mode, so Update does not drive the car until editMode is cleared.
		riderController.editMode = true;
		//Biped
		bipedIK = ridergo.GetComponent<BipedIK>();
		// The spine follows the spineIK marker at weight 0.3, a partial pull, while the hands and
		// feet below use full weight 1.
		bipedIK.solvers.spine.target = currentCar.bodyTransform.Find ("spineIK");
		bipedIK.solvers.spine.SetIKPositionWeight (0.3f);
		bipedIK.solvers.spine.tolerance = 0.5f;
		bipedIK.solvers.spine.useRotationLimits = true;

		// The hand targets are children of steeringTransform, so they move with that transform.
		bipedIK.solvers.rightHand.target = currentCar.steeringTransform.Find ("rightHandIK");
		bipedIK.solvers.rightHand.SetIKPositionWeight (1f);
		bipedIK.solvers.rightHand.SetIKRotationWeight (1f);
		bipedIK.solvers.rightHand.bendModifierWeight = 0.5f;

		bipedIK.solvers.leftHand.target = currentCar.steeringTransform.Find ("leftHandIK");
		bipedIK.solvers.leftHand.SetIKPositionWeight (1f);
		bipedIK.solvers.leftHand.SetIKRotationWeight (1f);
		bipedIK.solvers.leftHand.bendModifierWeight = 0.5f;

		bipedIK.solvers.lookAt.target = currentCar.bodyTransform.Find ("lookIK");
		bipedIK.solvers.lookAt.SetIKPositionWeight (1.0f);
		bipedIK.solvers.lookAt.bodyWeight = 0.1f;
		bipedIK.solvers.lookAt.headWeight = 1f;
		bipedIK.solvers.lookAt.eyesWeight = 0.5f;

		bipedIK.solvers.rightFoot.target = currentCar.bodyTransform.Find ("rightFootIK");
		bipedIK.solvers.rightFoot.SetIKPositionWeight (1f);
		bipedIK.solvers.rightFoot.SetIKRotationWeight (1f);
		bipedIK.solvers.rightFoot.bendModifierWeight = 0.5f;
		bipedIK.solvers.rightFoot.bendModifier = IKSolverLimb.BendModifier.Target;

		bipedIK.solvers.leftFoot.target = currentCar.bodyTransform.Find ("leftFootIK");
		bipedIK.solvers.leftFoot.SetIKPositionWeight (1f);
		bipedIK.solvers.leftFoot.SetIKRotationWeight (1f);
		bipedIK.solvers.leftFoot.bendModifierWeight = 0.5f;
		bipedIK.solvers.leftFoot.bendModifier = IKSolverLimb.BendModifier.Target;

		//Camera
		Camera.main.transform.parent = currentCar.camPivot;
		// Zeroed after parenting, so the camera's view matches camPivot exactly.
		Camera.main.transform.localPosition = Vector3.zero;
		Camera.main.transform.localRotation = Quaternion.identity;
		Camera.main.transform.localScale = Vector3.one;
	}

	void Update ()
	{
		// Stays null until Start finds an active car.
		if (riderController != null)
		{
			if (!riderController.editMode)
			{
				currentCar.steeringAngle = steeringAngle;
				currentCar.currentSpeed = currentSpeed;
			}
		}
	}
}
