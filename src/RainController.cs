/*
 * Keeps a rain particle effect just ahead of the player's car and ties its density and sound to
 * the stored quality and sfx settings. Start caches references and applies the current settings,
 * while OnEnable and OnDisable subscribe the two handlers to DataController's change events.
 */
using UnityEngine;


public class RainController : MonoBehaviour {

	Transform myTransform;


	ParticleSystem myParticleSystem;

	public ParticleSystem spitParticleSystem;

	CarController carController;

	 void Start () {
		myTransform = transform;
		myTransform.rotation = Quaternion.identity;
		myParticleSystem = transform.GetComponent<ParticleSystem> ();
		carController = GameController.carController;
		SetQuality (DataController.instance.qualityLevel);
		volumeChanged (DataController.instance.sfxVolume);
	}

	void Update () {
		// Rain sits ahead of the car by 10 plus 0.12 per unit of speed, e.g. speed 100 places it
		// 22 units ahead.
		Vector3 rainPos = new Vector3 (0f, 10f,carController.carTransform.position.z + 10f + carController.currentSpeed * 0.12f);
		myTransform.position = rainPos;
		// Particles fly backwards at half the car's speed, e.g. speed 100 gives -50.
		myParticleSystem.startSpeed = carController.currentSpeed * -0.5f;
	}

	public void SetQuality(int level){
		// The quality event can fire before Start has run, so Start is called here first; Start's
		// own SetQuality call then finds the particle system already set.
		if (myParticleSystem == null) {
			Start ();
		}
		// Levels 3, 2 and 1 set their own rates; any other value uses the lowest rates and hides
		// the camera water drops.
		if (level == 3) {
			myParticleSystem.emissionRate = 3000f;
			spitParticleSystem.emissionRate = 1000f;
			CameraController.instance.ShowWaterDrops (true);
		} else if (level == 2) {
			myParticleSystem.emissionRate = 2000f;
			spitParticleSystem.emissionRate = 500f;
			CameraController.instance.ShowWaterDrops (true);
		} else if (level == 1) {
			myParticleSystem.emissionRate = 1500f;
			spitParticleSystem.emissionRate = 300f;
			CameraController.instance.ShowWaterDrops (true);
		} else {
			myParticleSystem.emissionRate = 500f;
			spitParticleSystem.emissionRate = 200f;
			CameraController.instance.ShowWaterDrops (false);
		}
	}

	void volumeChanged(float newVolume){

		if (GetComponent<AudioSource> () != null) {
			GetComponent<AudioSource> ().volume = newVolume;
			// A positive volume starts playback if stopped; zero or less stops it.
			if (newVolume > 0) {
				if (!GetComponent<AudioSource> ().isPlaying) {
					GetComponent<AudioSource> ().Play ();
				}
			} else if(GetComponent<AudioSource>().isPlaying){
				GetComponent<AudioSource> ().Stop ();
			}
		
		}
	}

	void OnEnable(){
		DataController.sfxVolumeChanged += volumeChanged;
		DataController.qualityChanged += SetQuality;
	}
	void OnDisable(){
		DataController.sfxVolumeChanged -= volumeChanged;
		DataController.qualityChanged -= SetQuality;
	}


}
