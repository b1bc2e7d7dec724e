/*
 * Keeps a snow particle emitter just ahead of the car and ties particle speed to car speed each
 * frame. Emission rate and the camera's snow-drop effect follow the quality level, which is
 * applied at start and again whenever the quality-changed event fires while the object is enabled.
 */
using UnityEngine;

public class SnowController : MonoBehaviour {

	private Transform myTransform;
	private ParticleSystem myParticleSystem;
	private CarController carController;

	// Use this for initialization
	private void Start () {

		myTransform = this.transform;
		myTransform.rotation = Quaternion.identity;
		myParticleSystem = transform.GetComponent<ParticleSystem>();
		carController = GameController.carController;
		SetQuality( DataController.instance.qualityLevel );
	}
	
	void LateUpdate () {
		// x and y stay fixed, and z leads the car by 10 plus 0.12 per unit of speed, so speed 50
		// puts the emitter 16 ahead.
		Vector3 pos = new Vector3 (0.0f, 10.0f, carController.carTransform.position.z + 10 + ( carController.currentSpeed * 0.12f ) );
		myTransform.position = pos;
		// A negative start speed sends particles backward, so the snow streams past faster as the
		// car speeds up.
		myParticleSystem.startSpeed = carController.currentSpeed * -0.4f;
	}

	public void SetQuality( int level ) {

		// The event can call this before Start has run, so Start fills the references first.
		if( myParticleSystem == null )
		{
			Start();
		}

		// Any level other than 1 to 3 takes the last branch, which also hides snow drops. Level 1
		// emits more than level 2.
		if( level == 3 )
		{
			myParticleSystem.emissionRate = 3000;
			CameraController.instance.ShowSnowDrops(true);
		}

		else if( level == 2 )
		{
			myParticleSystem.emissionRate = 1000;
			CameraController.instance.ShowSnowDrops(true);
		}

		else if( level == 1 )
		{
			myParticleSystem.emissionRate = 1500;
			CameraController.instance.ShowSnowDrops(true);
		}

		else
		{
			myParticleSystem.emissionRate = 500;
			CameraController.instance.ShowSnowDrops(false);
		}

	}
	void OnEnable ()
	{
		// Removing with a new delegate still works because delegates with the same target and
		// method compare equal.
		DataController.qualityChanged += new DataController.qualityChangedDelegate( SetQuality );
	}
	void OnDisable ()
	{
		DataController.qualityChanged -= new DataController.qualityChangedDelegate( SetQuality );
	}
}
