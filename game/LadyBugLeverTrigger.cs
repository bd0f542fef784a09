using UnityEngine;

public class LadyBugLeverTrigger : MonoBehaviour 
{
	/// <summary>
	/// Enables every flying ambient script on this object and its children.
	/// </summary>
	void Fly()
	{
		SimpleFlyingAmbient[] sobbols =	gameObject.GetComponentsInChildren<SimpleFlyingAmbient>();
		
		for (int i=0; i<sobbols.Length; i++)
		{
			sobbols[i].enabled = true;
		}
	}
}
