/*
 * Flickers the light by picking, in about 2.5% of frames, a random target between 1/8 and twice
 * its starting intensity, then easing toward it.
 */
using UnityEngine;

public class GrottoSunAnimation : MonoBehaviour {

	private Vector2 minMax;

	private float intensity = 3.0f;
	private float targetIntensity = 3.0f;

	// Use this for initialization
	void Start () {
		intensity = light.intensity;
		targetIntensity = intensity;

		minMax = new Vector2(intensity*0.125f, intensity*2.0f);
	}
	
	// Update is called once per frame
	void Update () {

		if(Random.value > 0.975f) {
			targetIntensity = Random.Range(minMax.x, minMax.y);
		}

		// At 60 fps this moves about 0.25% of the remaining gap each frame.
		intensity = Mathf.Lerp(intensity, targetIntensity, Time.deltaTime*0.15f);
		light.intensity = intensity;
	}
}
