using UnityEngine;

/// <summary>
/// Empty behaviour with no trigger logic; adding it to an object changes nothing.
/// </summary>
public class ParticleTrigger : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
