/*
 * Makes an ambient creature wander around its spawn point and hide when the object tagged
 * PlayerMoth comes near. Start picks a starting speed, sets the hide clips to clamp on their last
 * frame, starts the fly sound and then runs the AI coroutine for the object's lifetime. AI
 * repeatedly chooses a random point on the horizontal disc of the given radius around basePos. It
 * steers toward that point until a random time runs out, the point is reached or the creature
 * strays beyond radius.
 */
using UnityEngine;
using System.Collections;

public class SimpleCrawlingAmbient : MonoBehaviour {
	
	public float	radius = 2.0f;
	
	public AnimationClip	idle;
	public AnimationClip	crawl;
	public AnimationClip	hideIn;
	public AnimationClip	hideOut;
	
	public float	turnSensitivity = 1.0f;
	
	public AudioClip idleSound;
	public AudioClip flySound;
	
	private Vector3			basePos;
	private Vector3			pos;
					
	private Vector3			dir = Vector3.forward;
	
	private AnimationClip	currentAnimation;
	
	private float			baseSpeed = 1.0f;
	private float			speed = 1.0f;
	
	private Quaternion		rot = Quaternion.identity;

	IEnumerator Start () {
		baseSpeed = Random.Range(1.15f, 1.75f);
		speed = baseSpeed;
		
		basePos = transform.position;
		
		if(hideIn)
			hideIn.wrapMode = WrapMode.ClampForever;
		if(hideOut)
			hideOut.wrapMode = WrapMode.ClampForever;
							
		currentAnimation = crawl;
		
		if(audio) {
			audio.Stop();
			
			if(flySound) {
				audio.clip = flySound;
				audio.Play();
			}
		}
		
		yield return StartCoroutine(AI());
	}
	
	IEnumerator AI() {
		GameObject scaredOfMoth = GameObject.FindWithTag("PlayerMoth");
		
		animation.CrossFade(crawl.name);
		
		while(true) {
			yield return null;
			
			// Replaces the speed picked in Start; speed then eases from its earlier value toward
			// this 0.125–0.5 range.
			baseSpeed = Random.Range(0.125f, 0.5f);
			
			// Scaling by (1, 0, 1) flattens the random point so targets stay level with basePos.
			pos = basePos + Vector3.Scale(new Vector3(1,0,1), Random.insideUnitSphere * radius);
		
			float time = Random.Range(0.5f, 3.9f);
			// Both start at radius/2 so the walk loop below is entered on its first check.
			float dist = radius * 0.5f;
			float dist2 = radius * 0.5f;
			
			// walking in desired direction
			while(time > 0.0f && dist > 0.05f && dist2 < radius) {
				
				if(scaredOfMoth && hideIn && hideOut) {
					// 12.25 is 3.5 squared, so hiding starts within 3.5 units; while the yields
					// below run, the creature neither moves nor counts down its time.
					if((scaredOfMoth.transform.position - transform.position).sqrMagnitude < 12.25f) {
						animation.CrossFade(idle.name);
						animation[crawl.name].speed = 0.0f;
						yield return new WaitForSeconds(0.4f);
						animation.CrossFade(hideIn.name);

						yield return new WaitForSeconds(Random.Range(3.0f,8.0f));

						animation.CrossFade(hideOut.name);

						yield return new WaitForSeconds(Random.Range(0.7f,0.95f));

						animation[crawl.name].speed = 1.0f;
						animation.CrossFade(idle.name);
						yield return new WaitForSeconds(2);
						animation.CrossFade(crawl.name);
					}
				}
				
				Vector3 newDir = pos - transform.position;
				dist = newDir.magnitude;
				dist2 = (transform.position-basePos).magnitude;
				newDir.Normalize();
				// dir turns toward the target at 1.4 × deltaTime per frame, and the body rotation
				// follows dir faster at 4 × deltaTime, which gives curved paths.
				dir = Vector3.Slerp(dir, newDir, Time.deltaTime * 1.4f);
				
                float dot = Mathf.Clamp01(Vector3.Dot(newDir, dir));
                dot = 1.0f - Mathf.Pow(dot, turnSensitivity);
				
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 4.0f);
				
				speed = Mathf.Lerp(speed, baseSpeed, Time.deltaTime * 2.0f);
				transform.position += dir * Time.deltaTime * speed;
				time -= Time.deltaTime;

				yield return null;
			}
		}
	}
			
	IEnumerator Wait() {
		animation.CrossFade(idle.name, 0.2f);
		yield return new WaitForSeconds(Random.Range(2.0f,3.0f));
		animation.CrossFade(crawl.name, 0.1f);
		
	}
	
	IEnumerator Hide() {
		animation.CrossFade(idle.name, 0.2f);
		yield return new WaitForSeconds(0.4f);
		animation[hideIn.name].speed = 0.4f;
		animation.CrossFade(hideIn.name, 0.2f);
		yield return new WaitForSeconds(Random.Range(3.0f,8.0f));
		animation.CrossFade(hideOut.name, 0.4f);
		yield return new WaitForSeconds(0.4f);
		animation.CrossFade(idle.name, 0.3f);
		yield return new WaitForSeconds(Random.Range(0.8f,1.25f));
		animation.CrossFade(crawl.name, 0.1f);
		
		yield return new WaitForSeconds(2);
	}
}
