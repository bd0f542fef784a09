/*
 * Plays surface-dependent footstep and slide sounds timed by animation events. Start adds four
 * PlayWalkAudio events to each listed clip, with parameter 0 for foot contacts and 1 for slides.
 * When an event fires, a downward raycast finds the ground's tag and picks the matching
 * FootstepAudio entry. A clip from that entry then plays on the footstep or slide source, either
 * at random or in a per-entry cycling order.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FootstepAudioController : MonoBehaviour 
{
	public AudioSource footStepSource;
	public AudioSource slideSource;
	public List<FootstepAudio> footstepAudio;
	public List<FootstepAnimationTimes> animationTimes;
	public LayerMask groundMask;
	
	public enum PlayType
	{
		RANDOMIZE,
		SEQUENTIAL
	}
	
	public PlayType playType;
	
	private CharacterController controller;
	
	void Awake ()
	{
		// Both sources are required; without either one the component turns itself off and Start
		// skips event setup.
		if (!footStepSource || !slideSource) 
		{
			enabled = false;
			Debug.LogWarning("Could not find audiosource for FootstepAudioController, please select one for each of the AudioSource references");
		}
		
		controller = GetComponent<CharacterController>();
		
	}
	
	void Start () 
	{
		if (!enabled) {
			return;
		}

		// Entries without a clip are skipped; frame values use the seconds-and-frame encoding read
		// by ConvertFrameToTime.
		for (int i = 0; i < animationTimes.Count; i++)
		{
			if(animationTimes[i].animClip)
			{
				AnimationEvent _event = new AnimationEvent();
				_event.functionName = "PlayWalkAudio";
				_event.time= ConvertFrameToTime(animationTimes[i].frameLeftFoot, animationTimes[i].animClip);
				_event.intParameter= 0;
				animationTimes[i].animClip.AddEvent(_event);
				
				_event = new AnimationEvent();
				_event.functionName = "PlayWalkAudio";
				_event.time= ConvertFrameToTime(animationTimes[i].frameRightFoot, animationTimes[i].animClip);
				_event.intParameter= 0;
				animationTimes[i].animClip.AddEvent(_event);
				
				_event = new AnimationEvent();
				_event.functionName = "PlayWalkAudio";
				_event.time= ConvertFrameToTime(animationTimes[i].frameSlideLeftFoot, animationTimes[i].animClip);
				_event.intParameter= 1;
				animationTimes[i].animClip.AddEvent(_event);
				
				_event = new AnimationEvent();
				_event.functionName = "PlayWalkAudio";
				_event.time= ConvertFrameToTime(animationTimes[i].frameSlideRightFoot, animationTimes[i].animClip);
				_event.intParameter= 1;
				animationTimes[i].animClip.AddEvent(_event);
			}
		}
	}
	
	/// <summary>
	/// The integer part is seconds and the fraction times 100 is a frame number; 1.12 at 24 fps
	/// gives about 1 + 12/24 = 1.5 seconds.
	/// </summary>
	public float ConvertFrameToTime(float frame, AnimationClip clip)
	{
		int frames = (int) frame;
		float percent = frame - frames;
		return frames + (percent*100)/clip.frameRate;
	}
	
	public void PlayWalkAudio (int index)
	{
		// Sounds play only when grounded with collision flags exactly Below, so touching a wall or
		// ceiling at the same time silences the step.
		if (controller.isGrounded && controller.collisionFlags == CollisionFlags.Below) {
			
			//moth feet's here.
			Ray ray = new Ray(transform.position+transform.up*1f, -transform.up);
			RaycastHit hitInfo;
			string groundTag = string.Empty;
			// The ray starts 1 unit above along the object's up axis and reaches 1.5 units, ending
			// 0.5 below the position; trigger colliders it hits do not set the tag.
			if(Physics.Raycast(ray, out hitInfo, 1.5f))
			{
				foreach (FootstepAudio fa in footstepAudio) 
				{
					if(fa.groundTag == hitInfo.collider.tag && !hitInfo.collider.isTrigger)
					{
						groundTag = hitInfo.collider.tag;
					}
				}
			}
			
			// With no matching hit, the first entry's tag is the fallback, so footstepAudio must
			// not be empty.
			if (groundTag == string.Empty) {
				groundTag = footstepAudio[0].groundTag;
			}
			
			foreach (FootstepAudio fa in footstepAudio) 
			{
				// An entry with no footstep clips plays neither footsteps nor slides.
				if (fa.groundTag == groundTag && fa.footstepAudio.Count>0) 
				{
					if (index == 0) {
						if (playType == PlayType.RANDOMIZE) {
							// Integer Random.Range excludes the upper bound, so it yields any
							// index from 0 to Count-1.
							int randomIndex = Random.Range(0, fa.footstepAudio.Count);
							footStepSource.Stop();
							footStepSource.clip = fa.footstepAudio[randomIndex].clip;
							footStepSource.Play();
						} else if (playType == PlayType.SEQUENTIAL) {
							footStepSource.Stop();
							footStepSource.clip = fa.footstepAudio[fa.footstepIndex].clip;
							footStepSource.Play();
							fa.footstepIndex++;
							// Wraps the cursor: with three clips the order is 0, 1, 2, 0.
							if (fa.footstepIndex == fa.footstepAudio.Count) {
								fa.footstepIndex = 0;
							}
						}
					} else if (index == 1 && fa.slideAudio.Count > 0) {
						if (playType == PlayType.RANDOMIZE) {
							int randomIndex = Random.Range(0, fa.slideAudio.Count);
							slideSource.Stop();
							slideSource.clip = fa.slideAudio[randomIndex].clip;
							slideSource.Play();
						} else if (playType == PlayType.SEQUENTIAL) {
							slideSource.Stop();
							slideSource.clip = fa.slideAudio[fa.slideIndex].clip;
							slideSource.Play();
							fa.slideIndex++;
							if (fa.slideIndex == fa.slideAudio.Count) {
								fa.slideIndex = 0;
							}						
						}
					}
				}
			}
			
		}
	}
	
	public void OnDrawGizmos()
	{
		Debug.DrawLine(transform.position+transform.up*1f, transform.position+transform.up*1f-transform.up*1.1f);
	}
}


[System.Serializable]
public class FootstepAudio
{
	public string groundTag = "Untagged";
	
	public List<AudioClipList> footstepAudio = new List<AudioClipList>();
	[HideInInspector]
	public int footstepIndex = 0;
	public bool footstepAudioOpen = false;
	
	public List<AudioClipList> slideAudio = new List<AudioClipList>();
	[HideInInspector]
	public int slideIndex = 0;
	public bool slideAudioOpen = false;
}

[System.Serializable]
public class AudioClipList
{
	public AudioClip clip;
}

[System.Serializable]
public class FootstepAnimationTimes
{
	public AnimationClip animClip;
	public float frameLeftFoot;
	public float frameSlideLeftFoot;
	public float frameRightFoot;
	public float frameSlideRightFoot;
}
