/*
 * Runs in edit mode as well, publishing one smoothed wind strength in all four components of the
 * global _MNWindData, with a new random target in minMaxStr on about 5% of steps.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PatioWind : MonoBehaviour {

	public Vector2 minMaxStr = new Vector2(0.5f, 2.75f);

	private float interpolatedWindStr = 1.0f;

	float newWindFreq = 1.0f;
	float newWindstr = 1.0f;

	private void FixedUpdate() {
		if(Random.value > 0.95f) {
			newWindstr = Random.Range(minMaxStr.x, minMaxStr.y);
		}

		interpolatedWindStr = Mathf.Lerp(interpolatedWindStr, newWindstr, Time.deltaTime*0.35f);

		Shader.SetGlobalVector("_MNWindData", new Vector4(interpolatedWindStr, interpolatedWindStr, interpolatedWindStr, interpolatedWindStr));
	}

}
