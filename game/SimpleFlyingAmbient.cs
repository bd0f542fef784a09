/*
 * Makes a creature wander around its starting point. AI repeatedly picks a random target in a
 * flattened sphere of radius around home, then steers and eases its speed toward it for a short
 * random time. Sometimes it detours through Hide, which flies to the rest transform, idles there
 * with the idle animation and sound, then flies back home.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SimpleFlyingAmbient : MonoBehaviour {
	
	Vector3 dir = Vector3.forward;
	/// <summary>
	/// Home position captured in Start; wander targets and the leash distance are measured from it.
	/// </summary>
	Vector3 basePos = Vector3.zero;
	Vector3 pos = Vector3.zero;
	
	public Transform restPosition;
	public AnimationClip idle;
	public AnimationClip fly;
	
	public float radius = 10.0f;
	public float turnSensitivity = 1.0f;
	float baseSpeed = 1.0f;
	float speed = 1.0f;
	
	Quaternion rot = Quaternion.identity;
	
	public AudioClip idleSound;
	public AudioClip flySound;
	
	IEnumerator Start () {
		
		baseSpeed = Random.Range (1.15f, 1.75f);
		speed = baseSpeed;
		
		basePos = transform.position;
			
		if(fly) {
			animation.Play (fly.name);
		}
		if (audio) {
			audio.Stop();
			if (flySound) {
				audio.clip = flySound;
				audio.Play();
			}
		}
		yield return StartCoroutine(AI());
	}
	
	IEnumerator AI () {
		while(true) {
			yield return null;
			
			// With a rest point set, about 15 percent of cycles go to rest first.
			if(restPosition!=null && Random.value>0.85f) {
				yield return StartCoroutine(Hide());
			}
			
			baseSpeed = Random.Range (0.25f, 1.95f);
			// Vertical spread is 7.5 percent of horizontal, so radius 10 gives ±0.75 height.
			pos = basePos + Vector3.Scale(new Vector3(1.0f, 0.075f, 1.0f), Random.insideUnitSphere * radius);
			float time = Random.Range(0.5f, 3.9f);
			// Both distances start at half the radius so that the steering loop's test passes on
			// entry.
			float dist = radius * 0.5f;
			float dist2 = radius * 0.5f;
			// Steering ends when time runs out, when the target is within 0.05, or when the
			// creature is radius or more from home.
			while(time > 0.0f && dist > 0.05f && dist2 < radius) {
				
				Vector3 newDir = pos - transform.position;
				dist = newDir.magnitude;
				dist2 = (transform.position - basePos).magnitude;
				newDir.Normalize();
				dir = Vector3.Slerp(dir, newDir, Time.deltaTime * 1.4f);
				float dot = Mathf.Clamp01(Vector3.Dot(newDir, dir));
				dot = 1.0f - Mathf.Pow(dot, turnSensitivity);
				
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 4.0f);
				speed = Mathf.Lerp (speed, baseSpeed, Time.deltaTime * 2.0f);
				transform.position += dir* Time.deltaTime * speed;
				time -= Time.deltaTime;
				yield return null;
			}			
		}
	}
	
	IEnumerator Hide () {
		float dist = Mathf.Infinity;
		// Speed here is whatever value AI last eased to.
		while(dist > 0.1f) {
				
			Vector3 newDir = restPosition.position - transform.position;
			dist = newDir.magnitude;
			newDir.Normalize();
			dir = Vector3.Slerp(dir, newDir, Time.deltaTime * 8.4f);
				
			transform.rotation = Quaternion.Slerp (transform.rotation, restPosition.rotation, Time.deltaTime * 8.0f);
			transform.position += dir* Time.deltaTime * speed;
			yield return null;
		}
		animation.CrossFade(idle.name, 0.1f);
		
		if (audio) {
			audio.Stop();
			if (idleSound) {
				audio.clip = idleSound;
				audio.Play();
			}
		}
		
		yield return new WaitForSeconds(Random.Range(2f,8f));
		
		if(fly) {
			animation.CrossFade(fly.name, 0.1f);
		}
		
		if (audio) {
			audio.Stop();
			if (flySound) {
				audio.clip = flySound;
				audio.Play();
			}
		}
		
		// Heading is reset straight at home before the return leg.
		dir = basePos - transform.position;
		dir.Normalize();
		dist = Mathf.Infinity;
		while(dist > 0.1f) {
				
			Vector3 newDir = basePos - transform.position;
			dist = newDir.magnitude;
			newDir.Normalize();
			dir = Vector3.Slerp(dir, newDir, Time.deltaTime * 1.4f);
				
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 8.0f);
			transform.position += dir* Time.deltaTime * speed;
			yield return null;
		}		
		yield return null;
	}
}
