using UnityEngine;

public class GayBeem : MonoBehaviour {

	/// <summary>
	/// Knocks down a flying creature once: the ambient script is disabled so the repeat check
	/// fails, its flight coroutines are stopped, and a gravity rigidbody is added.
	/// </summary>
	public void OnCollisionEnter (Collision c)
	{
		if (c.transform.gameObject.GetComponent<SimpleFlyingAmbient>() && c.transform.gameObject.GetComponent<SimpleFlyingAmbient>().enabled)
		{
			c.transform.gameObject.GetComponent<SimpleFlyingAmbient>().enabled = false;
			c.transform.gameObject.GetComponent<SimpleFlyingAmbient>().StopAllCoroutines();
			Rigidbody rigi = c.transform.gameObject.AddComponent<Rigidbody>();
			rigi.useGravity = true;
			c.transform.gameObject.animation.Stop();
		}
	}
}
