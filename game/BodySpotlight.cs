/*
 * Drives a pulsing light: Start adds an animation event that plays the pulse sound at the clip
 * time, and StartLight and StopLight switch the light and its animation together.
 */
using UnityEngine;

public class BodySpotlight : MonoBehaviour {
	public AudioClip pulseSound;
	public AnimationClip clip;
	public float time;
	
	private Light light;

    private void Start()
    {
		// The light is fetched both here and in StartLight, so StartLight works even if it is
		// called before Start.
		if(!light)
		light = GetComponent<Light>();
		//add the animation event to the animation to play audio
		if(pulseSound && clip && audio)
		{
			AnimationEvent animEvent = new AnimationEvent();
			animEvent.time = time;
			animEvent.functionName = "PlayAudio";

			clip.AddEvent(animEvent);
			
			audio.clip = pulseSound;
		}
	}
	void PlayAudio()
	{
		audio.Play();
	}
    public void StartLight()
    {
		if(!light)
			light = GetComponent<Light>();
		animation.Play();
		light.enabled = true;
    }
	
	public void StopLight()
	{
		if(!light)
		{
			Debug.LogWarning("BODY LIGHT FOR MOTH NOT FOUND!");
			return;
		}
		light.enabled = false;
		animation.Stop();
	}
    
}
