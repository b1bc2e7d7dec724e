/*
 * Keeps the screen from sleeping, waits half a second, then loads the main menu scene.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;

public class LoaderController : MonoBehaviour 
{
	IEnumerator Start () 
	{
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        yield return new WaitForSeconds(0.5f);

		SceneManager.LoadScene("mainmenu");
	}
}
