/*
 * While the moth tagged PlayerMoth is outside this trigger volume, pushes it each frame toward the
 * nearest point on the volume's bounds, with a force proportional to its distance.
 */
using UnityEngine;

public class PushBounds : MonoBehaviour {

	private GameObject moth;
	public float forceFactor = 1.0f;

	// Update is called once per frame
	void Update () {
		if (moth) 
		{
			// For example, a moth 2 units out with forceFactor 1.5 is pushed with magnitude 3.
			Vector3 closestBoundsPoint = collider.ClosestPointOnBounds(moth.transform.position);
			float distance = Vector3.Distance(closestBoundsPoint, moth.transform.position);
			float force = distance*forceFactor;
			Vector3 direction = (closestBoundsPoint-moth.transform.position).normalized*force;
			
			moth.transform.gameObject.GetComponent<MothController>().Push(direction);			
		}
	}
	
	public void OnTriggerEnter (Collider c)
	{
		if (c.tag == "PlayerMoth") {
			moth = null;
		}
	}
	
	public void OnTriggerExit (Collider c)
	{
		if (c.tag == "PlayerMoth") {
			moth = c.gameObject;
		}
	}
	
}
