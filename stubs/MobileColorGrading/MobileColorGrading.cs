// Stand-in for the MobileColorGrading camera image effect: a component that keeps its settings and draws nothing.
using UnityEngine;

public class MobileColorGrading : MonoBehaviour
{
	public float B;
	public float Contrast = 1f;
	public float vignetteIntensity;
}
