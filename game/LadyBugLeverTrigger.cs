/*
 * Fly turns on every SimpleFlyingAmbient component on this object and its active children.
 */
using UnityEngine;

public class LadyBugLeverTrigger : MonoBehaviour 
{
	void Fly()
	{
		SimpleFlyingAmbient[] flyingAmbients =	gameObject.GetComponentsInChildren<SimpleFlyingAmbient>();
		
		for (int i=0; i<flyingAmbients.Length; i++)
		{
			flyingAmbients[i].enabled = true;
		}
	}
}
