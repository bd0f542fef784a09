using UnityEngine;

/// <summary>
/// Depth-of-field receiver of a camera: keeps the focus values that cut-scenes send it and hands
/// them back. The blur itself is drawn by the renderer.
/// </summary>
public class DofController : MonoBehaviour {

	public float focalLength = 10.0f;
	public float focalSize = 0.05f;
	public float aperture = 1.0f;
	public float blur = 5.5f;
	public Transform target;

	public void SetDofDistance(float distance) {
		focalLength = distance;
	}

	public void SetFocalSize(float size) {
		focalSize = size;
	}

	public void ConfigAperture(float value) {
		aperture = value;
	}

	public void ConfigBlur(float value) {
		blur = value;
	}

	public void SetTarget(Transform t) {
		target = t;
	}

	/// <summary>
	/// Hands the current values to a cut-scene, which restores them when it finishes.
	/// </summary>
	public void RetrieveValues(ActivatePoi poi) {
		poi.InitAperture(aperture);
		poi.InitFocalSize(focalSize);
		poi.InitFocalLength(focalLength);
		poi.InitTarget(target);
	}
}
