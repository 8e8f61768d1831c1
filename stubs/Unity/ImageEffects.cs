// Stand-in for the camera image effects add-on (BlurEffect, Vignetting): nothing is rendered, so
// they only keep their fields and the enabled flag they get from Behaviour.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	public int iterations = 3;
	public float blurSpread = 0.6f;
}

public class Vignetting : MonoBehaviour
{
	public float intensity = 0.375f;
	public float chromaticAberration = 0.2f;
	public float blur = 0.1f;
	public float blurSpread = 1.5f;
}
