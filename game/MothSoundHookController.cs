/*
 * Plays the fly loop from a clip array, picking a random clip or the next in order, and stops it
 * on landing; Fly stores the returned index so the sequence resumes next flight.
 */
using UnityEngine;

public class MothSoundHookController : MonoBehaviour
{
	public enum PlayType
	{
		RANDOMIZE,
		SEQUENTIAL
	}
	
	public PlayType playType;

	public AudioClip[] flyCycle;
	private int flyCycleIndex;

	public void Fly ()
	{
		flyCycleIndex = PlayAudio (flyCycle, flyCycleIndex);
		audio.loop = true;
	}

	public void Land()
	{
		audio.Stop();
	}

	/// <summary>
	/// Returns the index after the one played, wrapping to 0 after the last clip; random mode and
	/// an empty array return 0.
	/// </summary>
	public int PlayAudio (AudioClip[] clips, int index)
	{
		if (clips.Length > 0) {
			if (playType == PlayType.RANDOMIZE) {
				int clipToPlay = Random.Range (0, clips.Length);

				audio.Stop ();
				audio.clip = clips [clipToPlay];
				audio.Play ();
			} else if (playType == PlayType.SEQUENTIAL) {
				audio.Stop ();
				audio.clip = clips [index];
				audio.Play ();

				index++;

				if (index == clips.Length) {
					index = 0;
				}

				return index;
			}
		}
		
		return 0;
	}
}
