using UnityEngine;


/// <summary>
/// Moth animation controller.
/// </summary>
[RequireComponent(typeof(MothController))]
public class MothAnimationController : MonoBehaviour 
{
	public AnimationClip idle;
	public AnimationClip  walk;
	public AnimationClip idleFly;
	public AnimationClip run;
	
	public AnimationClip  idleWalk_OFF;
	public AnimationClip walk_OFF;

	MothController mothController;

	void Awake()
	{
		mothController = GetComponent<MothController>();
	}

	// Use this for initialization
	void Start () 
	{
		animation.Stop();
		// Stopping first clears any clip that played automatically, so idle is the only one
		// running.
		animation.Play(idle.name);

	}
		
	/// <summary>
	/// Detach this instance.
	/// </summary>
	public void Detach()
	{

		// CrossFade blends from the current clip, avoiding a pop when switching states.
		animation.CrossFade(idleFly.name);
		
	}

	/// <summary>
	/// Attach this instance.
	/// </summary>
	public void Attach()
	{
	}
	
	/// <summary>
	/// Walks this instance.
	/// </summary>
	public void Walk()
	{
		animation.CrossFade(walk.name);
	}

	/// <summary>
	/// Idles this instance.
	/// </summary>
	public void Idle()
	{
		animation.CrossFade(idle.name);
	}

	public void Run()
	{
		animation.CrossFade(run.name);
	}

	/// <summary>
	/// Grounds the idle.
	/// </summary>
	public void GroundIdle()
	{
		
		// A null clip in the inspector throws here when its name is read.
		animation.CrossFade(idleWalk_OFF.name);
	}

	/// <summary>
	/// Grounds the walk.
	/// </summary>
	public void GroundWalk()
	{
		animation.CrossFade(walk_OFF.name);
	}
	 
}
