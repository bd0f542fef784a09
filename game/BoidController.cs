/*
 * Spawns a flock of boid prefabs as children inside this object's collider bounds, then each frame
 * averages their local positions and velocities into fields the boids read through their
 * controller reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoidController : MonoBehaviour 
{
	public BoidFlocking prefab;
	public int flockSize = 20;
	List<BoidFlocking> boids = new List<BoidFlocking>();

	public Transform target;

	// helper variables that are read by the neighbors
	internal Vector3 flockCenter;
	internal Vector3 flockVelocity;

	public float minVelocity = 5.0f;
	public float maxVelocity = 20.0f;
	public float randomness = 1.0f;

	void Start () 
	{
		for (int i = 0; i < flockSize; ++i) 
		{
			BoidFlocking boid = Instantiate (prefab, transform.position, transform.rotation) as BoidFlocking;
			boid.transform.parent = transform;
			// Random.value spans 0 to 1, so with a bounds size of 10 and extents of 5 on x, the
			// local x lands between -5 and 5.
			boid.transform.localPosition = new Vector3(
				Random.value * collider.bounds.size.x, 
				Random.value * collider.bounds.size.y, 
				Random.value * collider.bounds.size.z
			) - collider.bounds.extents;
			boid.controller = this;
			boids.Add(boid);
		}
	}

	void Update () 
	{
		Vector3 center = Vector3.zero;
		Vector3 velocity = Vector3.zero;
		foreach (BoidFlocking boid in boids) 
		{
			center += boid.transform.localPosition;
			velocity += boid.velocity;
		}

		flockCenter = center / flockSize;
		flockVelocity = velocity / flockSize;
	}
}
