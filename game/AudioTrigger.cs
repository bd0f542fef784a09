/*
 * When the base trigger fires, swaps the assigned clip into the source and plays it.
 */
using UnityEngine;

public class AudioTrigger : BaseTrigger {

	public AudioSource source;
	public AudioClip clip;
	
	protected override void StartActivation() {
		source.clip = clip;
		source.Play();
	}
	
}
