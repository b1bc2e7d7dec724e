using UnityEngine;

/// <summary>
/// The engine, nitro, brake, scratch and hit sounds of one car. It keeps the engine, nitro and brake
/// state CarController gives it; no audio is played.
/// </summary>
public class EngineSoundController : MonoBehaviour
{
	public bool isRunning;
	public float volume;
	public float pitch;
	public bool isNitro;
	public bool isBraking;

	public void setCarEngineClips(int soundId) { }
	public void startCarEngineSound() { isRunning = true; }
	public void fadeInCarSounds() { volume = 1; }
	public void fadeOutCarSounds() { volume = 0; }

	public void setCarEngineSoundPitch(float rpmRatio, int gear, bool gasOn, float nitroMultiplier) { pitch = rpmRatio; }

	public void startNitroSound() { isNitro = true; }
	public void loopNitroSound() { isNitro = true; }
	public void stopNitroSound() { isNitro = false; }
	public void startBrakeSound() { isBraking = true; }
	public void endBrakeSound() { isBraking = false; }
	public void startScratchingSound() { }
	public void volumeScratchingSound(float value) { }
	public void endScratchingSound() { }
	public void playSmallHitSound() { }
	public void playCrashSound() { }
	public void playMuzzleSound() { }
}
