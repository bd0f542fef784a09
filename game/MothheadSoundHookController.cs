/*
 * Plays an attach or detach clip from separate arrays, each with its own index, so the two
 * sequences advance independently.
 */
using UnityEngine;

public class MothheadSoundHookController : MonoBehaviour
{
	public enum PlayType
	{
		RANDOMIZE,
		SEQUENTIAL
	}

	public PlayType playType;
	public AudioClip[] attach;
	private int currentAttach;

	public AudioClip[] detach;
	private int currentDetach;

	public void Attach ()
	{
		currentAttach = PlayAudio (attach, currentAttach);
	}

	public void Detach ()
	{
		currentDetach = PlayAudio (detach, currentDetach);
	}

	/// <summary>
	/// Returns the index after the one played, wrapping to 0 at the end; random mode and an empty
	/// array return 0. Example: three clips at index 2 play the last and return 0.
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
