/*
 * On activation, sets each listed object active or inactive, including its children when
 * includeChildren is set, then optionally runs a camera fade.
 */
using UnityEngine;

public class GameObjectTrigger : BaseTrigger {
	public GameObject[] objs;
	public bool fade;

	public bool includeChildren = true;
	
	public bool setTo = true;
	
	/// <summary>
	/// Public entry to the protected activation.
	/// </summary>
	public void HackyActivation()
	{
		StartActivation();
	}
	override protected void StartActivation()
	{
		Debug.Log("Activate " + gameObject.name);
		for(int i = 0; i < objs.Length; i++)
		{
			if(includeChildren)
			{
				objs[i].SetActiveRecursively(setTo);
			}
			else
			{
				objs[i].active = setTo;
			}
			
		}

		if(fade)
		{
			CameraFade.FadeInOut();
		}
	}
}
