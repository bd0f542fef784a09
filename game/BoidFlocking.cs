using UnityEngine;

/// <summary>
/// One boid of a BoidController's flock: steers by the flock's centre and velocity and toward the
/// controller's target, in the controller's space.
/// </summary>
public class BoidFlocking : MonoBehaviour {

	public BoidController controller;
	public Vector3 velocity;

	void Update () {
		// The prefab itself has no controller and stays still.
		if (controller) {
			velocity += Steer() * Time.deltaTime;

			// Keeps the speed between the controller's limits.
			float speed = velocity.magnitude;
			if (speed > controller.maxVelocity) {
				velocity = velocity.normalized * controller.maxVelocity;
			} else if (speed < controller.minVelocity) {
				velocity = velocity.normalized * controller.minVelocity;
			}

			transform.localPosition += velocity * Time.deltaTime;
		}
	}

	Vector3 Steer () {
		Vector3 randomize = Random.insideUnitSphere;

		Vector3 center = controller.flockCenter - transform.localPosition;
		Vector3 flockVelocity = controller.flockVelocity - velocity;
		Vector3 follow = controller.transform.InverseTransformPoint(controller.target.position) - transform.localPosition;

		return center + flockVelocity + follow * 2 + randomize * controller.randomness;
	}
}
