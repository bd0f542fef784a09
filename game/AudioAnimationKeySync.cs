/*
 * Receives animation events and restarts its AudioSource with the clip passed in.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioAnimationKeySync : MonoBehaviour {
	public void PlayAudio (Object clip) 
	{
		audio.Stop();
		audio.clip = (AudioClip)clip;
		audio.Play();
	}
}
