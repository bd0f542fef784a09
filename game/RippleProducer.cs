using UnityEngine;

// simple rock itemy thing

public class RippleProducer : MonoBehaviour {
	
	// Use this for initialization
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
