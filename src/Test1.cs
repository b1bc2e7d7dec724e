/*
 * Variant test setup that seats a rider using FullBodyBipedIK effectors instead of per-limb
 * solvers. Start turns the global light value on. SetRider then parents the rider to each active
 * car, wires the RiderController pivots and hand targets, sets effector targets on the car's
 * markers, and parents the main camera to the car's camera pivot. Update drives steering and speed
 * once edit mode is off.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class Test1 : MonoBehaviour
{
	public Cubemap reflectionTexture;
	public float steeringAngle;
	public float currentSpeed;

	CarController currentCar;
	FullBodyBipedIK bipedIK;
	RiderController riderController;

	void Start ()
	{
		Shader.SetGlobalTexture("_ReflectionTex", reflectionTexture);
		// Lights are forced on here, and no car data is loaded or look applied.
		Shader.SetGlobalFloat("_Lights", 1.0f);
		foreach (CarController car in GameObject.FindObjectsOfType<CarController>())
		{
			if (car.gameObject.activeSelf)
			{
				currentCar = car;
				SetRider ();
			}
		}
	}

	void SetRider()
	{
		GameObject ridergo = (GameObject)Instantiate (Resources.Load ("Driver/Rider"));
		ridergo.transform.parent = currentCar.bodyTransform;
		ridergo.transform.localScale = Vector3.one;
		ridergo.transform.localPosition = Vector3.zero;
		ridergo.transform.localRotation = Quaternion.identity;
		riderController = ridergo.GetComponent<RiderController> ();
		riderController.carController = currentCar;
		riderController.riderPelvis = transform;
		riderController.pelvisPivot = currentCar.bodyTransform.Find ("pelvisPos");
		// The spine and look pivots come from carTransform, while the pelvis and feet come from
		// bodyTransform.
		riderController.spinePivot = currentCar.carTransform.Find ("spineIK");
		riderController.leftHand = currentCar.steeringTransform.Find ("leftHandIK");
		riderController.rightHand = currentCar.steeringTransform.Find ("rightHandIK");
		riderController.leftFootPivot = currentCar.bodyTransform.Find ("leftFootIK");
		riderController.rightFootPivot = currentCar.bodyTransform.Find ("rightFootIK");
		riderController.lookatPivot = currentCar.carTransform.Find ("lookIK");
		riderController.camPivot = currentCar.camPivot;
		riderController.editMode = true;
		bipedIK = ridergo.GetComponent<FullBodyBipedIK>();
		//Full Body Biped IK
		bipedIK.solver.bodyEffector.target = currentCar.bodyTransform.Find ("pelvisPos");
		bipedIK.solver.bodyEffector.positionWeight = 0.5f;

		bipedIK.solver.rightHandEffector.target = currentCar.steeringTransform.Find ("rightHandIK");
		bipedIK.solver.rightHandEffector.positionWeight = 1f;
		bipedIK.solver.rightHandEffector.rotationWeight = 1f;
		bipedIK.solver.leftHandEffector.target = currentCar.steeringTransform.Find ("leftHandIK");
		bipedIK.solver.leftHandEffector.positionWeight = 1f;
		bipedIK.solver.leftHandEffector.rotationWeight = 1f;

		bipedIK.solver.rightFootEffector.target = currentCar.bodyTransform.Find ("rightFootIK");
		bipedIK.solver.rightFootEffector.positionWeight = 1f;
		bipedIK.solver.rightFootEffector.rotationWeight = 1f;
		bipedIK.solver.leftFootEffector.target = currentCar.bodyTransform.Find ("leftFootIK");
		bipedIK.solver.leftFootEffector.positionWeight = 1f;
		bipedIK.solver.leftFootEffector.rotationWeight = 1f;
		//Camera
		Camera.main.transform.parent = currentCar.camPivot;
		// The camera is zeroed under camPivot, so its view matches that pivot.
		Camera.main.transform.localPosition = Vector3.zero;
		Camera.main.transform.localRotation = Quaternion.identity;
		Camera.main.transform.localScale = Vector3.one;
	}

	void Update ()
	{
		// Assumes Start found an active car, since riderController is only set in SetRider.
		if (!riderController.editMode)
		{
			currentCar.steeringAngle = steeringAngle;
			currentCar.currentSpeed = currentSpeed;
		}
	}
}
