/*
 * Moves a car kinematically from the Horizontal and Vertical input axes, with no physics forces.
 * Each Update reads input, changes currentSpeed, moves a front target along its steered heading,
 * then pulls a rear target to stay a fixed distance behind. The car is placed midway between the
 * two targets, facing the front one. Both targets are snapped to the ground height that
 * LevelController gives for their z position.
 */
using UnityEngine;

public class PlayerCar : MonoBehaviour {

	public float steering;

	public float maxSpeedToTurn = 1;
	public float power = 1200f;
	public float maxSpeed = 50f;
	public float carGrip = 70;
	public float turnSpeed = 2.5f;

	public Transform frontTarget, rearTarget;
	Transform[] wheelTransform = new Transform[4];
	public Transform frontLeftWheel, frontRightWheel, rearLeftWheel, rearRightWheel;
	public Transform LFWheelTransform, RFWheelTransform;

	public Transform shadowTransform;

	public float currentSpeed, velocityY;
	public Vector3 carDirection , carVelocity;
	Vector3 carRight, carFwd, tempVEC, rotationAmount, accel;
	float slideSpeed;
	float throttle;
	Vector3 myRight, velo, flatVelo, relativeVelocity, dir, flatDir;
	Vector3 carUp;
	Transform carTransform;
	Vector3 engineForce, turnVec, imp;
	float rev;
	float actualGrip,actualTurn, carMass, steeringAngle;
	float targetsDistance;

	void Start ()
	{
		Init ();
	}

	void Init ()
	{
		carTransform = GetComponent<Transform>();
		carVelocity = Vector3.one;
		carUp = carTransform.up;
		carMass  = 1;
		carFwd = Vector3.forward;
		carRight = Vector3.right;
		// This front-to-rear spacing is measured once and kept for the life of the car.
		targetsDistance = Vector3.Distance (frontTarget.position, rearTarget.position);
		SetUpWheels ();
	}

	void Update ()
	{
		CheckInput ();
		CarPhysicsUpdate ();	
		RotateVisualWheels ();
	}

	/// <summary>
	/// Array order is front-left, rear-left, front-right, rear-right. If any wheel is unassigned,
	/// it logs an error and returns without filling the array.
	/// </summary>
	void SetUpWheels ()
	{
		if (frontLeftWheel == null || frontRightWheel == null || rearLeftWheel == null || rearRightWheel == null) {
			Debug.LogError ("Lütfen tekerleri tanımlayın");
			return;
		} else {
			wheelTransform [0] = frontLeftWheel;
			wheelTransform [1] = rearLeftWheel;
			wheelTransform [2] = frontRightWheel;
			wheelTransform [3] = rearRightWheel;
		}
	}

	void RotateVisualWheels ()
	{
		Vector3 r = LFWheelTransform.localEulerAngles;
		r.y = steeringAngle;
		LFWheelTransform.localEulerAngles = r;
		RFWheelTransform.localEulerAngles = r;
		// The spin angle grows with speed: 1.6 × speed × frame time, converted to degrees.
		rotationAmount = carRight * (1.6f * currentSpeed * Time.deltaTime * Mathf.Rad2Deg);
		wheelTransform [0].Rotate(rotationAmount);
		wheelTransform [1].Rotate(rotationAmount);
		wheelTransform [2].Rotate(rotationAmount);
		wheelTransform [3].Rotate(rotationAmount);
	}

	void CheckInput ()
	{
		steering = Input.GetAxis ("Horizontal");
		throttle = Input.GetAxis ("Vertical");
	}

	void CarPhysicsUpdate ()
	{
		// Forward throttle adds up to 10 units per second until maxSpeed. Reverse throttle brakes
		// at 50 per second while moving forward, then accelerates backward toward -maxSpeed. With
		// no input, speed decays by 5 per second toward zero.
		if (throttle > 0) {
			if (currentSpeed < maxSpeed) {
				currentSpeed += throttle * 10 * Time.deltaTime;
			}
		} else if (throttle < 0)
		{
			if (currentSpeed > 0) {
				currentSpeed -= Time.deltaTime * 50;
			}
			else if(currentSpeed > -maxSpeed)
			{
				currentSpeed += throttle * 10 * Time.deltaTime;
			}
		} else {
			if (currentSpeed > 0) {
				currentSpeed -= Time.deltaTime * 5;
			}
			else if(currentSpeed < 0)
			{
				currentSpeed += Time.deltaTime * 5;
			}
		}
			
		// Steering weakens above speed 10: at speed 20, f is 0.5, so full lock gives 15 degrees
		// instead of 30. At speed 0, the division gives infinity, which the clamp limits to 100.
		float f = Mathf.Clamp(10/Mathf.Abs(currentSpeed) , .01f , 100);
		steeringAngle = Mathf.Clamp (steering * f , -1f , 1f)* 30;

		// The front target's heading is the rear target's heading turned by the steering angle, so
		// the car turns about its rear.
		frontTarget.rotation = Quaternion.Euler (rearTarget.eulerAngles.x , rearTarget.eulerAngles.y + steeringAngle , rearTarget.eulerAngles.z);
		frontTarget.Translate (0, 0, currentSpeed * Time.deltaTime , Space.Self);
		frontTarget.position = new Vector3(frontTarget.position.x, LevelController.instance.getPosY(frontTarget.position.z), frontTarget.position.z);

		rearTarget.LookAt (frontTarget);
		// Places the rear target exactly targetsDistance behind the front target, along the line
		// it now faces.
		Vector3 p = (rearTarget.rotation * new Vector3 (0, 0, -1 * targetsDistance) + frontTarget.position);
		p.y = LevelController.instance.getPosY(p.z);
		rearTarget.position = p;

		carTransform.position = (frontTarget.position + rearTarget.position) / 2;
		carTransform.LookAt (frontTarget);
	}
}
