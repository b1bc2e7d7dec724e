/*
 * Blinks a mesh by flipping its renderer, keeping it visible for onDelay and hidden for offDelay
 * seconds.
 */
using UnityEngine;

public class PanelSignal : MonoBehaviour {

	private MeshRenderer mrenderer;
	public float onDelay = 0.3f;
	public float offDelay = 1.0f;

	// Use this for initialization
	void Start () {
		mrenderer = gameObject.GetComponent<MeshRenderer>();
		// Each call flips first, so an initially enabled renderer starts hidden.
		ChangeVisiblity();
	}

	private void ChangeVisiblity () {
		mrenderer.enabled = !mrenderer.enabled;
		if (mrenderer.enabled) {
			Invoke ("ChangeVisiblity", onDelay);
		} else {
			Invoke ("ChangeVisiblity", offDelay);
		}
	}
}
