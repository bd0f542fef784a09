using UnityEngine;

public class AIFish : MonoBehaviour {
	
	public Transform centerAround;

	public float swimRadius = 4.0f;
	
	private Vector3 swimDir;
	private Vector3 swimTarget;
	private float height;

	
	// Use this for initialization
	public void Start () {
		// The height is captured once here, so every target stays on this horizontal
		// plane.
		height = transform.position.y;
		swimDir = Vector3.zero;
	
		// Without a centre there is nothing to swim around, so the behaviour switches itself off
		// instead of throwing every frame.
		if (null == centerAround) {
			enabled = false;
			return;
		}
		
		swimTarget = new Vector3(centerAround.position.x, height, centerAround.position.z);
	}
	
	// returns a random point on a disc around the center
	public Vector3 GetUnitDisc () {
		// The disc radius is twice swimRadius, so a target can lie outside the radius that
		// triggers retargeting in Update.
		Vector2 val = Random.insideUnitCircle * swimRadius * 2;
		return new Vector3(val.x + centerAround.position.x, height, val.y + centerAround.position.z);
	}
	
	// Update is called once per frame
	public void Update () {
		// let's fly to the target and let's set a new target every now and then
		if (Random.value > 0.975f || (Vector3.Scale (transform.position - centerAround.position, Vector3.right + Vector3.forward)).magnitude > swimRadius)
			swimTarget = GetUnitDisc ();
	
		// Slerp with t = deltaTime * 3 turns the heading gradually; at 60 fps each frame moves
		// about 5% of the way toward the target.
		swimDir = Vector3.Slerp (swimDir, (swimTarget - transform.position), Time.deltaTime * 3);		

		// a random direction failed us	
		if (swimDir == Vector3.zero)
			swimTarget = GetUnitDisc ();
		else {
			// Normalising keeps the speed at one unit per second no matter how far away the target
			// is.
			swimDir.Normalize ();
		
			// rotate and move us
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (swimDir), Time.deltaTime * 3);
			transform.position += swimDir * Time.deltaTime * 1.0f;
		}
		
	}
}
