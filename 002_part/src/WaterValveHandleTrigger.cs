using UnityEngine;

public class WaterValveHandleTrigger : MonoBehaviour {
	public GameObject[] targets;
	private bool disabled;
	
	void OnTriggerEnter(Collider c)
	{
		// Fires only on the first entry by any collider; later entries do nothing.
		if(!disabled)
		{
			
			foreach(GameObject obj in targets)
			{
				// SendMessage requires a receiver, so each target must have a TriggerStart method.
				obj.SendMessage("TriggerStart");
			}
			disabled = true;
		}
	}
}
