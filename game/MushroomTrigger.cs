/*
 * Toggles a mushroom glow from a smoothed intensity. Intensity sets the target; Update eases
 * interpolatedIntensity toward it. When the value crosses 0.01, Update switches emission and moves
 * every direct child of each mushroom between the Default and Mushrooms layers. Start sets the off
 * state, and GetIntensity returns the smoothed value.
 */
using UnityEngine;

public class MushroomTrigger : MonoBehaviour {
	
 	
	
	private ParticleEmitter emitter; 
	private bool on;
	
	private Transform target;
	private SphereCollider collider;
	
	private LayerMask savedLayer;
	
	public GameObject[] mushrooms;

	private float interpolatedIntensity = 0.0f;

	private float intensity = 0.0f;

	public bool doNotCalculate = false;

	// Use this for initialization
	void Start () {
		emitter = GetComponent<ParticleEmitter>();
		emitter.emit = false;
		
		collider = GetComponent<SphereCollider>();
		savedLayer = LayerMask.NameToLayer("Mushrooms");
		foreach(var mush in mushrooms) {
			foreach(Transform child in mush.transform) {
				child.gameObject.layer = LayerMask.NameToLayer("Default");
			}
		}
	}
	
	
	// Update is called once per frame
	void Update () {

		// With factor deltaTime·0.75, at 60 fps about 1.25% of the gap closes per frame.
		interpolatedIntensity = Mathf.Lerp(interpolatedIntensity, intensity, Time.deltaTime*0.75f);

		if(on){
			// The layer loops run only when the state flips, not every frame.
			if(interpolatedIntensity <= 0.01f) {
				on = false;
			
				emitter.emit = false;
				foreach(var mush in mushrooms) {
					foreach(Transform child in mush.transform) {
						child.gameObject.layer = LayerMask.NameToLayer("Default");
					}
				}
			}
		} else {
			if(interpolatedIntensity > 0.01f) {
				on = true;
			
				emitter.emit = true;
				foreach(var mush in mushrooms) {
					foreach(Transform child in mush.transform) {
						child.gameObject.layer = savedLayer;
					}
				}
			}
		}
	}

	public void Intensity(float intensity) {
		this.intensity = intensity;
	}

	public float GetIntensity() {
		return interpolatedIntensity;
	}
}
