/*
 * At start, turns each configured audio cue into a PlayAudio animation event on its clip;
 * AudioAnimationKeySync on the animated object receives the event and plays the cue's sound.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioAnimationSyncManager : MonoBehaviour {	

	public List<AudioAnimationSettings> audioAnimationSyncList;
	
	// Use this for initialization
	void Start () {
		//using the list, convert frame (time) to float
		
		for(int i = 0; i < audioAnimationSyncList.Count; i++)
		{
			for(int j = 0; j < audioAnimationSyncList[i].audioClipsList.Count; j++)
			{
				// A cue whose converted time lies past the clip's length gets no event.
				float time = ConvertFrameToTime(audioAnimationSyncList[i].audioClipsList[j].time,audioAnimationSyncList[i].animClip);
				if(time <= audioAnimationSyncList[i].animClip.length)
				{
					AnimationEvent _event = new AnimationEvent();
					_event.time= time;
					_event.functionName = "PlayAudio";
					_event.objectReferenceParameter = audioAnimationSyncList[i].audioClipsList[j].audioClip;
					audioAnimationSyncList[i].animClip.AddEvent(_event);
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the integer part as seconds and the fraction times 100 as a frame within that second;
	/// for 2.15 at 30 fps it returns about 2 + 15/30 = 2.5.
	/// </summary>
	public float ConvertFrameToTime(float frame, AnimationClip clip)
	{
		int frames = (int) frame;
		float percent = frame - frames;
		return frames + (percent*100)/clip.frameRate;
	}
}
	


[System.Serializable]
public class AudioAnimationSettings
{
	public AnimationClip animClip;
	public List<AudioAnimationSyncClips>audioClipsList;
	public bool isHidden;
}

[System.Serializable]
public class AudioAnimationSyncClips
{
	public AudioClip audioClip;
	public float time;
}
