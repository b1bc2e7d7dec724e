/*
 * Flashes lightning at random intervals of 5 to 10 seconds. Each flash shows one random bolt and a
 * camera flash for 0.1 s, goes dark for 0.1 s, then flashes again for 0.05 s. A random thunder
 * sound plays only when the SFX volume is above zero. After each flash the next one is scheduled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightningController : MonoBehaviour
{
	public GameObject[] lightnings;
	public AudioClip[] lightningSounds;

	private AudioSource myAudio;
	
	void Start()
	{
		myAudio = GetComponent<AudioSource>();
		Invoke("Show", Random.Range(5f, 10f));
	}
	
	void Show()
	{
		StartCoroutine(ShowCoroutine());
	}

	IEnumerator ShowCoroutine()
	{
		// The int Random.Range excludes its upper bound, so the index is valid when the array is
		// not empty.
		lightnings[Random.Range(0, lightnings.Length)].SetActive(true);
		CameraController.instance.ShowLightning(true);
		if (DataController.instance.sfxVolume > 0)
		{
			myAudio.PlayOneShot(lightningSounds[Random.Range(0, lightningSounds.Length)]);
		}
		yield return new WaitForSeconds(0.1f);
		// All bolts are turned off, not only the chosen one.
		for (int i = 0; i < lightnings.Length; i++)
		{
			lightnings[i].SetActive(false);
		}
		CameraController.instance.ShowLightning(false);
		
		yield return new WaitForSeconds(0.1f);
		lightnings[Random.Range(0, lightnings.Length)].SetActive(true);
		CameraController.instance.ShowLightning(true);
		
		yield return new WaitForSeconds(0.05f);
		for (int i = 0; i < lightnings.Length; i++)
		{
			lightnings[i].SetActive(false);
		}
		CameraController.instance.ShowLightning(false);
		
		Invoke("Show", Random.Range(5f, 10f));
	}
}
