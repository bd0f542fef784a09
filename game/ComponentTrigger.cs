/*
 * On activation, sets every listed component's enabled flag to setTo; a positive
 * deactivateAfterTime flips them back later.
 */
using UnityEngine;
using System.Collections;

public class ComponentTrigger : BaseTrigger {
	public MonoBehaviour[] coms;
	public Behaviour [] bComs;
	public float deactivateAfterTime;

	public bool setTo = true;

	override protected void StartActivation()
	{
		for(int i = 0; i < coms.Length; i++)
		{
			coms[i].enabled = setTo;
		}
		for(int i = 0; i < bComs.Length; i++)
		{
			bComs[i].enabled = setTo;
		}

		// Example: with setTo true and 3, the components are enabled now and disabled 3 seconds
		// later; zero keeps them as set.
		if(deactivateAfterTime > 0)
		{
			StartCoroutine("Deactivate");
		}
	}
	
	IEnumerator Deactivate()
	{
		yield return new WaitForSeconds(deactivateAfterTime);
		
		for(int i = 0; i < coms.Length; i++)
		{
			coms[i].enabled = !setTo;
		}
		for(int i = 0; i < bComs.Length; i++)
		{
			bComs[i].enabled = !setTo;
		}
	}
}
