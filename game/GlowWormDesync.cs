/*
 * Starts each active child animation once, at a random delay within the first second, so the worms
 * do not pulse in step, then removes this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlowWormDesync : MonoBehaviour {

	List<Animation> wormAnimations;
	List<float> startTimes;

	private float startTimer;

	// Use this for initialization
	void Start () {

		wormAnimations = new List<Animation>();
		startTimes = new List<float>();

		foreach (var worm in GetComponentsInChildren<Animation>()) {
			// Children inactive at Start are never listed, so they are not started here.
			if(worm.gameObject.active) {
				wormAnimations.Add(worm);
				startTimes.Add(Random.Range(0.0f, 1.0f));
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

		startTimer += Time.deltaTime;

		for(int i = 0; i < wormAnimations.Count; i++) {
			// The isPlaying check keeps an already started clip from being restarted every frame.
			if(startTimer > startTimes[i] && !wormAnimations[i].isPlaying) {
				wormAnimations[i].Play();
			}
		}

		// Ok, don't waste updates...
		if(startTimer > 1.1f) {
			wormAnimations.Clear();
			startTimes.Clear();

			// Offsets are at most 1.0, so by 1.1 seconds every listed clip has started;
			// Destroy(this) removes only this component.
			Destroy(this);
		}
	}
}
