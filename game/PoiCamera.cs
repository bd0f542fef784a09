using UnityEngine;

/// <summary>
/// Alternate camera that swaps with mothCamera; the static instance is the most recently awakened
/// one.
/// </summary>
public class PoiCamera : MonoBehaviour {

	public Transform[] pois;
	public Transform target;

	public Camera mothCamera;
	
	public static PoiCamera instance;

	void Awake() {
		instance = this;
	}

	void Start () {
		// The culling mask is copied before Deactivate, so both cameras render the same layers.
		camera.cullingMask = mothCamera.cullingMask;
		Deactivate();
	}

	public void Activate() {

		// The enabled checks make Activate and Deactivate safe to call repeatedly, so the moth
		// camera is never toggled twice.
		if(camera.enabled)
			return;

		if(mothCamera) {
			mothCamera.enabled = false;
		}

		var distanceToPoi = (target.position - transform.position).magnitude;
		camera.SendMessage("SetDofDistance", distanceToPoi);


		camera.enabled = true;
	}
	
	public void Deactivate() {

		if(!camera.enabled)
			return;

		if(mothCamera) {
			mothCamera.enabled = true;
		}
		camera.enabled = false;
	}

	// Update is called once per frame
	void Update () {
		// for now, always update the focus distance each frame since this is not fixed anyway
		
		var distanceToPoi = (target.position - transform.position).magnitude;
		camera.SendMessage("SetDofDistance", distanceToPoi);
	}
}
