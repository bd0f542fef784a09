/*
 * On activation, moves the target and each entry of targets to objPosition if it is set, else to
 * the nearest point on the controller's bounds, else to the fixed position.
 */
using UnityEngine;

public class TransitionTrigger : BaseTrigger {
	public GameObject target;
	public GameObject[] targets;
	public EaseType easeType;
	public Vector3 position;
	public float time;
	public GameObject objPosition;
	
	public CharacterController controller;
	public bool attachTo;
	public bool moveUpdate;
	private bool moving;
	
	/// <summary>
	/// Runs only after activation with a controller, moveUpdate and no objPosition; then every
	/// frame it re-aims each target at the controller as it moves.
	/// </summary>
	public void Update () 
	{
		if(moving)
		{
			for(int i = 0; i < targets.Length; i++)
			{
				targets[i].MoveUpdate(controller.ClosestPointOnBounds(targets[i].transform.position),time);
			}
			
		}
	}
	
	override protected void StartActivation()
	{
		// The single target is never attached and never tracked frame by frame.
		if(target)
		{
			if(objPosition)
			{
				target.MoveTo(objPosition.transform.position,time,0,easeType);
			}
			else if(controller)
			{
				target.MoveTo(controller.ClosestPointOnBounds(target.transform.position),time,0,easeType);
			}
			else
			{
				target.MoveTo(position,time,0,easeType);
			}
		}
		
		for(int i = 0; i < targets.Length; i++)
		{
			if(objPosition)
			{
				targets[i].MoveTo(objPosition.transform.position,time,0,easeType);
			}
			else if(controller)
			{
				// Parenting the targets to the controller makes them follow it.
				if(attachTo)
				{
					targets[i].transform.parent = controller.transform;
				}
				if(moveUpdate)
				{
					moving = true;
				}
				else
				{
					targets[i].MoveTo(controller.ClosestPointOnBounds(targets[i].transform.position),time,0,easeType);
				}
			
			}
			else
			{
				targets[i].MoveTo(position,time,0,easeType);
			}
		}
	}
}
