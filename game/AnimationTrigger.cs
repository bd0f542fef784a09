/*
 * Plays a chosen clip on one Animation, and on each Animation in a paired list, when the base
 * trigger fires. It cross-fades if something is already playing and can queue a cross-fade back to
 * each component's default clip.
 */
using UnityEngine;

public class AnimationTrigger : BaseTrigger {

	public Animation animation;
	public AnimationClip clip;
	
	public Animation[] animationList;
	public AnimationClip[] clipList;
	
	public bool returnToDefault;
	private AnimationClip defaultAnim;
	
	
	protected override void StartActivation() {
		print(gameObject.name+" start activation");
		defaultAnim = animation.clip;
		Debug.Log(defaultAnim);
		if (animation.isPlaying) {
			animation.CrossFade(clip.name);
		} else {
			animation.Play(clip.name);
		}
		if (returnToDefault) {
			animation.CrossFadeQueued (defaultAnim.name);	
		}
		
		// The lists pair by index, and both are skipped entirely when their lengths differ.
		if (animationList.Length == clipList.Length) {
			for (int i = 0; i < animationList.Length; i++) {
				AnimationClip currentClip = animationList[i].clip;
				if(animationList[i].isPlaying)
				{
					animationList[i].CrossFade(clipList[i].name);
				} else {
					animationList[i].Play(clipList[i].name);
				}
				
				if (returnToDefault) { 
					animationList[i].CrossFadeQueued(currentClip.name);	
				}
			}
		}
	}
}
