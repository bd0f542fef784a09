/*
 * On the first collision with an object named Collider, runs a timed ending. It fades out, then
 * fades back in while the listed objects are switched on and animated, and after nine more seconds
 * fades out again and loads scene index 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class JarTripped : MonoBehaviour 
{
	public GameObject[] objectsToTurnOn;
	
	private bool triggered = false;
	
	
	void OnCollisionEnter(Collision collisionObject)
	{
		// The flag keeps later collisions from restarting the sequence.
		if (triggered) {
			return;
		}
		
		if (collisionObject.transform.name == "Collider") {
			triggered = true;

			StartCoroutine(EndLevel());
		}
	}
	
	
	IEnumerator EndLevel () {
		yield return new WaitForSeconds(1f);
		
		CameraFade.FadeOutMain(2f);
		
		yield return new WaitForSeconds(2f);
		
		CameraFade.FadeInMain(0.2f);
		
		foreach (GameObject go in objectsToTurnOn) {
			go.SetActiveRecursively(true);
			if (go.animation != null) {
				go.animation.Play ();
			}
		}
		
		yield return new WaitForSeconds(9f);
		
		CameraFade.FadeOutMain(2f);
		
		yield return new WaitForSeconds(2f);
		
		Application.LoadLevel(0);
	
	}
}
