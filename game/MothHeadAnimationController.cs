using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MothHeadController))]
public class MothHeadAnimationController : MonoBehaviour
{
    public AnimationClip idle;
    public AnimationClip walk;
    public AnimationClip run;
	
	public AnimationClip idle2Dormant;
	public AnimationClip dormant2Idle;
	
	public AnimationClip dieLeft;
    
    MothHeadController mothHeadController;
	
	void Awake()
	{
		mothHeadController = GetComponent<MothHeadController>();
	}

	// Use this for initialization
	void Start () {
	
	}

    public void Walk()
    {
        animation.CrossFade(walk.name);
    }

    public void Idle()
    {
        animation.CrossFade(idle.name);
    }

    public void Run()
    {
        animation.CrossFade(run.name, 1.5f);
    }
	
	/// <summary>
	/// Reports to MothHeadController once the idle-to-dormant clip has had time to finish.
	/// </summary>
	public void Detach()
	{
		animation.CrossFade(idle2Dormant.name);
        StartCoroutine(DetachDone());
	}
	
	/// <summary>
	/// Queues idle after the wake clip. AttachDone is timed to the clip length, not to the end of
	/// the crossfade.
	/// </summary>
	public void Attach()
	{
		animation.CrossFade(dormant2Idle.name);
		animation.CrossFadeQueued(idle.name);
		
		StartCoroutine(AttachDone());
	}

    public void Dead()
    {
        animation.CrossFade(dieLeft.name);
    }

    IEnumerator DetachDone()
    {
        yield return new WaitForSeconds(idle2Dormant.length);
        mothHeadController.DetachDone();
    }

    IEnumerator AttachDone()
    {
        yield return new WaitForSeconds(dormant2Idle.length);
        mothHeadController.AttachDone();
    }
}
