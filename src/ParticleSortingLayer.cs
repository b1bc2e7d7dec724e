using UnityEngine;

public class ParticleSortingLayer : MonoBehaviour {

	public int renderQueue;

	// Use this for initialization
	void Start () {
		GetComponent<Renderer>().sharedMaterial.renderQueue = renderQueue;
	}
}
