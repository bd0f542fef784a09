/*
 * Runs a ripple simulation on the GPU across three render textures: entries 0 and 1 swap roles by
 * frame parity, and entry 2 receives the processed result, which Start binds to the WaterBase
 * material as _Ripples. Each Update stamps small quads into the buffer for this frame's parity in
 * three batches (delayed splashes, falling rocks and fish). Each batch is bracketed by BeginRipple
 * and EndRipple with its own intensity, and then Simulate advances the state. SetRipple emits
 * vertices only, so it is valid only between BeginRipple and EndRipple.
 */
using UnityEngine;
using System.Collections.Generic;

public class RippleGen : MonoBehaviour {
	
	/// <summary>
	/// A splash waiting to be stamped: x and y are water UVs in the 0–1 range, and delay counts
	/// down in seconds in Update.
	/// </summary>
	protected class PostRipple {
		public float x;
		public float y;
		public float delay = 2.0f;
		
		public PostRipple(float x_, float y_, float d_) {
			x = x_;
			y = y_;
			delay = d_;
		}			
	}
	
	List<PostRipple>		postRipples = new List<PostRipple>();
	
	public Transform 		waterTile;
	
	public BoxCollider		spawnBox;
	
	public RenderTexture[]	ripplesRts;
	public Shader			fxShader;
	Material				fxMaterial;
	
	RippleProducer[]		producers;
	AIFish[]				fishies;
	
	/// <summary>
	/// True while a GL.QUADS batch is open; it makes BeginRipple and EndRipple ignore repeated
	/// calls.
	/// </summary>
	bool					beganRipple;
	float					rippleSize = 0.001f;
	
	
	void Start () {
		fxMaterial = Fx.CheckShaderAndCreateMaterial(fxShader, fxMaterial, this);
		
		if(!fxMaterial) {
			enabled = false;
			Debug.Log("bad ripple shader");
			return;
		}
		
		if(ripplesRts.Length < 3) {
			enabled = false;
			Debug.Log("assign 3 render textures needed for proper ripple pingponging!");
			return;
		}
		
		// Half the quad edge in UV units, so each splash covers about two texels; a 256-wide
		// texture gives 1/256 ≈ 0.0039.
		rippleSize = 1.0f / ripplesRts[0].width;
		
		if(!waterTile) {
			Debug.Log("water tile transform needed for water ripples simulation");
			enabled = false;
			return;
		}
		
		// Clears every buffer to transparent black so the simulation starts flat.
		foreach(RenderTexture r in ripplesRts) {
			RenderTexture.active = r;
			GL.Clear(false, true, new Color(0,0,0,0));
		}
	
		producers = FindObjectsOfType(typeof(RippleProducer)) as RippleProducer[];
		fishies = FindObjectsOfType(typeof(AIFish)) as AIFish[];
		
		GetComponent<WaterBase>().sharedMaterial.SetTexture("_Ripples", ripplesRts[2]);
	}
	
	public void OnDisable() {
		GetComponent<WaterBase>().sharedMaterial.SetTexture("_Ripples", null);
	} 
	
	void Update () {
		
		// setup water panning
		BeginRipple(0.85f * Random.Range(0.5f, 1.1f));
		
			// The index advances only when nothing is removed, because RemoveAt shifts the next
			// item into slot i.
			for(int i = 0; i < postRipples.Count; ) {
				postRipples[i].delay -= Time.deltaTime;
				if(postRipples[i].delay < 0.0f) {
					SetRipple(postRipples[i].x, postRipples[i].y);

					postRipples.RemoveAt(i);
				} else {
					i++;
				}
			}
			
		EndRipple();

		// setup rock thrown in water
		BeginRipple(1.05f * Random.Range(0.5f, 1.5f));
		
			foreach(RippleProducer c in producers) {			
				Transform t = c.transform;
				
				// Fall speed comes from the rock's own position: 10 × (0.75 to 1.25) × (0.5 to
				// 1.0) gives between 3.75 and 12.5 units per second, so rocks fall at varied
				// rates.
				t.position -= Vector3.up * 10.0f * (Mathf.Repeat(t.position.magnitude, 0.5f)+0.75f) * (0.5f + Mathf.Repeat(t.position.x*10.0f, 0.5f)) * Time.deltaTime;
				
				if(t.position.y < waterTile.position.y - 0.1f) {
					// Local position is divided by 10 and mapped with x·0.5 + 0.5, so local
					// -10..10 becomes UV 0..1; for example, local x 5 gives 0.75.
					Vector3 relativePoint = waterTile.InverseTransformPoint(c.transform.position) / 10.0f;
					SetRipple(relativePoint.x * 0.5f + 0.5f, relativePoint.z * 0.5f + 0.5f);
					
					
					if(spawnBox) {
						float bx = spawnBox.center.x +spawnBox.transform.position.x;
						float bz = spawnBox.center.z +spawnBox.transform.position.z;
						
						float sx = spawnBox.size.x * 0.5f;
						float sz = spawnBox.size.z * 0.5f;
						
						// Respawns the rock above a random point inside the box's XZ footprint, 5
						// to 18 units up.
						t.position= new Vector3(Random.Range(bx-sx, bx+sx), Random.Range(5.0f, 18.0f), Random.Range(bz-sz, bz+sz));
						
					} else {
                        t.position = new Vector3(t.position.x, Random.Range (5.0f, 28.0f), t.position.z);
					}
					
					// Queues a second splash at the same spot 0.025–0.1 s later; it is stamped in
					// the first batch of a later frame.
					postRipples.Add(new PostRipple(relativePoint.x * 0.5f + 0.5f, relativePoint.z * 0.5f + 0.5f, Random.Range(0.025f, 0.1f)));
					
				if(t.gameObject.GetComponent<AudioSource>())
					t.gameObject.GetComponent<AudioSource>().Play();
				
				// Each producer needs a TrailRenderer; zero trail time on the respawn frame keeps
				// the trail from streaking across the jump.
				t.GetComponent<TrailRenderer>().time = 0.0f;
				}
				else
					t.GetComponent<TrailRenderer>().time = 0.5f;
			}
			
		EndRipple();
		
		// setup fishies in water
		BeginRipple(1.75f);
		
			foreach(AIFish c in fishies) {			
				Transform t = c.transform;
				Vector3 relativePoint = waterTile.InverseTransformPoint(c.transform.position) / 10.0f;
				SetRipple(relativePoint.x * 0.5f + 0.5f, relativePoint.z * 0.5f + 0.5f);
			}
				
		EndRipple();
		Simulate();
	}
	
	void Simulate () {
		
		// With f = frameCount % 2, buffer f holds this frame's splats. Pass 7 writes the next
		// state into 1 - f, and pass 9 turns it into entry 2 for the water. Next frame, 1 - f
		// becomes the buffer that receives splats.
		fxMaterial.SetTexture ("_Ripple", ripplesRts[1-Time.frameCount%2]);
		
		Graphics.Blit (ripplesRts[Time.frameCount%2], ripplesRts[1-Time.frameCount%2], fxMaterial, 7);
		
		Graphics.Blit (ripplesRts[1-Time.frameCount%2], ripplesRts[2], fxMaterial, 9);

		RenderTexture.active = null;
	} 
	
	void BeginRipple (float rippleIntensity = 1.0f) {
		if(beganRipple)
			return;
		
		fxMaterial.SetVector("_Intensity", new Vector4(rippleIntensity, rippleIntensity, rippleIntensity, rippleIntensity));
		
		// The orthographic projection maps the buffer to 0–1 coordinates, matching the UVs passed
		// to SetRipple.
		RenderTexture.active = ripplesRts[Time.frameCount%2];
		GL.PushMatrix ();
		GL.LoadOrtho ();
		fxMaterial.SetPass(8);
		GL.Begin(GL.QUADS);
		
		beganRipple = true;
	}
	
	void EndRipple () {
		if(!beganRipple)
			return;
		
		GL.End ();
		GL.PopMatrix ();
		RenderTexture.active = null;
		beganRipple = false;
	}
	
	void SetRipple (float x, float y) {
		GL.Vertex3(x - rippleSize, y - rippleSize, 0.0f);
		GL.Vertex3(x + rippleSize, y - rippleSize, 0.0f);
		GL.Vertex3(x + rippleSize, y + rippleSize, 0.0f);
		GL.Vertex3(x - rippleSize, y + rippleSize, 0.0f);
	}
}
