using UnityEngine;

/// <summary>
/// Screen distortion part of the psychedelic effect; PsychedelicEffect keeps a reference to it.
/// </summary>
public class PsychoScreenDistortFx : MonoBehaviour {
}
