/*
 * Sways the object around its starting x and z angles: x by ±1 degree over 10 seconds, and z by
 * ±0.75 degrees over 20 seconds.
 */
using UnityEngine;

public class TreeBarkAnimator : MonoBehaviour {
	
	public float x;
	public float z;
	
	void Start () {
		x = transform.eulerAngles.x;
		z = transform.eulerAngles.z;
	}
	
	void Update () {
		transform.eulerAngles = new Vector3(x+(-0.5f+Mathf.PingPong(Time.time*0.2f, 1.0f))*2.0f, transform.eulerAngles.y, z+(-0.5f+Mathf.PingPong(Time.time*0.1f, 1.0f))*1.5f);
	}
}
