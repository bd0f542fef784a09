/*
 * Turns the moth's distance to the nearest mushroom trigger into an effect strength, then uses it
 * to draw a blurred, glowing mushroom overlay on the screen. Update computes the raw intensity,
 * eases interpolatedIntensity toward it and animates the procedural noise. LateUpdate renders the
 * mushroom layers into the half-resolution psychoTexture, and OnRenderImage blurs that mask and
 * composites it over the frame. interpolatedIntensity is the shared gate: while it stays at or
 * below float.Epsilon, neither the mask nor the composite is produced. psychoTexture is created
 * lazily and destroyed in OnDisable.
 */
using UnityEngine;

 
public class PsychedelicEffect : MonoBehaviour {
	/// the Moth
	public Transform mothTransform;
 
	// shader
	public Shader									psychoFx;
	public Texture2D								rainbow;
	public ProceduralMaterial						substanceNoiseMaterial;
	public PsychoScreenDistortFx					screenDistort;
	/// <summary>
	/// x is subtracted from each mushroom distance before the falloff, and y is the falloff length;
	/// see FindPsychoEffectIntensity.
	/// </summary>
	public Vector2									minMaxDistance = new Vector2(1.0f, 4.0f);
	public LayerMask								mushroomLayers;
	public Shader									mushroomsReplacement;
 
	float					interpolatedIntensity = 0.0f;
	Material				psychedelicMaterial;
	MushroomTrigger[] 		triggers;
	RenderTexture			rtA;
	RenderTexture			rtB;
	
	// Store current intensity.
	public float intensity;
 
	void Start () {
		// Disable if we don't support image effects.
		psychedelicMaterial = Fx.CheckShaderAndCreateMaterial(psychoFx, psychedelicMaterial, this);
		
		// Collected once here, so triggers created later are never scanned.
		triggers = FindObjectsOfType(typeof(MushroomTrigger)) as MushroomTrigger[];
		
		// The composite samples this material's main texture as _SubstanceNoise, so without it the
		// whole component is switched off.
		if(! substanceNoiseMaterial) {
			Debug.LogWarning("please assign the MothNoise material to make the psycho FX work.");
			enabled = false;
		}
		
		if(null == screenDistort) {
			screenDistort = GetComponent<PsychoScreenDistortFx>();
		}
	}
	
	/// <summary>
	/// Returns the strongest falloff among triggers not flagged doNotCalculate, while still pushing
	/// each trigger its own value through Intensity. With minMaxDistance (1, 4), a moth 3 units
	/// away gives dist 2, Lerp(0.75, 0, 0.5) = 0.375, and 10^0.375 / 10 ≈ 0.24. At 1 unit or closer
	/// the Lerp clamps to 0.75, giving the maximum of about 0.56. Just inside the cutoff the value
	/// is 0.1, and from 5 units on it is 0.
	/// </summary>
	private float FindPsychoEffectIntensity() {

		// A reversed range such as (5, 3) becomes (5, 5.5), keeping y above x.
		if(minMaxDistance.x > minMaxDistance.y) {		// sanitize min max distance
			minMaxDistance.y = minMaxDistance.x * 1.1f;		
		}
	
		if(triggers == null || triggers.Length == 0 || null == mothTransform) 
			return 0.0f;
			
		float intensity = 0.0f;
		
		// find mushrooms
		foreach(MushroomTrigger t in triggers) {
			float dist = (mothTransform.position - t.transform.position).magnitude - minMaxDistance.x;
			
			if(dist < minMaxDistance.y) {
				dist = Mathf.Lerp(0.75f, 0.0f, dist / minMaxDistance.y);
				dist = Mathf.Pow(10.0f, dist) / 10.0f;
			}
			else
				dist = 0.0f;
			
			if(!t.doNotCalculate && dist > intensity) {
				intensity = dist;
			}
			
			t.Intensity(dist);
		}		
		
		return intensity;
	}
	
	void OnDisable () {
		if(psychoTexture)
			DestroyImmediate(psychoTexture);
		psychoTexture = null;
	}

	RenderTexture psychoTexture;
	
	void RenderMushroomMask() {
 
		if(null == psychoTexture) {
			// Half the screen resolution, matching the half-size buffers the blur uses in
			// OnRenderImage.
			psychoTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
			psychoTexture.hideFlags = HideFlags.HideAndDontSave;	
			psychoTexture.wrapMode = TextureWrapMode.Clamp; 
		}
		
		// Created and destroyed on every call, and disabled so it renders only through the
		// explicit RenderWithShader below, using the main camera's settings copied first.
		GameObject tmpCam = new GameObject("TmpCamera2", typeof(Camera));
		tmpCam.camera.CopyFrom(camera);
		tmpCam.camera.enabled = false;
		
		// render with replacement shader
		tmpCam.camera.cullingMask = mushroomLayers.value;
		tmpCam.camera.targetTexture = psychoTexture;
		tmpCam.camera.clearFlags = CameraClearFlags.SolidColor;
		tmpCam.camera.backgroundColor = new Color(0,0,0,0);
		tmpCam.camera.depthTextureMode = DepthTextureMode.None;
		
		// Fills the target with pass 1 before the mushrooms are drawn, so the mask starts from
		// that pass's output rather than from last frame's content.
		Graphics.Blit(null, tmpCam.camera.targetTexture, psychedelicMaterial, 1);
		
		if(mushroomsReplacement) {
			tmpCam.camera.RenderWithShader(mushroomsReplacement, "RenderType");
		} else {
			Debug.Log("cannot render mushroom psycho FX as replacement shader is missing", transform);
		}
		
		DestroyImmediate(tmpCam);
	}
	
	void Update() {
		intensity = FindPsychoEffectIntensity();
		
		// Exponential easing: at 60 fps each frame closes about 1.3% of the remaining gap, so the
		// effect fades in and out over a few seconds.
		interpolatedIntensity = Mathf.Lerp(interpolatedIntensity, intensity, Time.deltaTime * 0.8f);
		
		if(substanceNoiseMaterial && interpolatedIntensity > float.Epsilon)
		{
			// PingPong sweeps Disorder from 0 to 100 and back every 40 seconds, and
			// RebuildTextures regenerates the noise each frame the effect is visible.
			substanceNoiseMaterial.SetProceduralFloat("Disorder", Mathf.PingPong(Time.time * 5.0f, 100.0f));
			substanceNoiseMaterial.RebuildTextures();
		}
	}
	
	void LateUpdate()
	{
		if(psychedelicMaterial && interpolatedIntensity > float.Epsilon)
			RenderMushroomMask();
	}
	
	void OnRenderImage (RenderTexture s, RenderTexture d) {
		psychedelicMaterial = Fx.CheckShaderAndCreateMaterial(psychoFx, psychedelicMaterial, this);
		
		// Copies the plain frame first so d holds the scene when the effect is skipped; when the
		// effect is active, pass 2 overwrites it below.
		Graphics.Blit(s, d);
	
		if(psychedelicMaterial && interpolatedIntensity > float.Epsilon)
		{
			rtA = RenderTexture.GetTemporary(s.width / 2, s.height / 2, 0, s.format);
			rtB = RenderTexture.GetTemporary(s.width / 2, s.height / 2, 0, s.format);			

			psychedelicMaterial.SetFloat("_Ofs", 1.5f);
			Graphics.Blit(psychoTexture, rtA);
			// Two rounds of passes 3 and 4 ping-pong between the half-size buffers, so the blurred
			// mask always ends in rtA.
			Graphics.Blit(rtA, rtB, psychedelicMaterial, 3);
			Graphics.Blit(rtB, rtA, psychedelicMaterial, 4);
			Graphics.Blit(rtA, rtB, psychedelicMaterial, 3);
			Graphics.Blit(rtB, rtA, psychedelicMaterial, 4);
			
			psychedelicMaterial.SetTexture("_Mushrooms", rtA);
			psychedelicMaterial.SetTexture("_RainbowTex", rainbow);
			psychedelicMaterial.SetTexture("_SubstanceNoise", substanceNoiseMaterial.mainTexture);			
			// x is the eased strength, y its complement and z its square; for example, 0.4 gives
			// (0.4, 0.6, 0.16).
			psychedelicMaterial.SetVector("_Intensity", new Vector3(interpolatedIntensity, 1.0f - interpolatedIntensity, interpolatedIntensity*interpolatedIntensity));
			Graphics.Blit(s, d, psychedelicMaterial, 2);
			
			RenderTexture.ReleaseTemporary(rtA);
			RenderTexture.ReleaseTemporary(rtB);
			
		} else if (null == psychedelicMaterial) {
			Debug.LogWarning("cannot render psycho FX: material/shader is missing!", transform);
		}

	}
}
