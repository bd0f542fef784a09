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
				// Fires each target trigger from outside (chained firing: only triggers of type OTHER act).
				obj.SendMessage("OutsideTrigger");
			}
			disabled = true;
		}
	}
}
