/*
 * Composites a second psychedelic look, driven by the intensity of the PsychedelicEffect on the
 * same object scaled by 2.5. Each OnRenderImage fetches three temporary textures into the fields
 * rtA, rtB and s2. RenderMushrooms2ndTime then copies the frame into s2, redraws only the mushroom
 * layers into the source texture through the main camera, and blurs them into rtA. Pass 2 blends
 * everything with the crystal, overlay, vignette, rainbow and noise textures, and the temporaries
 * are released afterward. The material is rebuilt only when it is missing or its shader differs.
 */
using UnityEngine; 

public class PsychedelicEffect2 : MonoBehaviour {
    /// the Moth
	public Transform mothTransform;
 
	// shader
	public Shader									psychoFx;
	public Texture2D 								crystalize;
	public Texture2D 								psychoOverlay;
	public Texture2D 								vignette;
	public Texture2D								rainbow;
	public ProceduralMaterial						substanceNoiseMaterial;
	public LayerMask								mushroomLayers;
	public Shader									mushroomsReplacement;
	
 
	Material				psychoFxMat;
	MushroomTrigger[] 		triggers;

	// Store current intensity.
	public float intensity;
	
	private Vector3	referencePoint					= Vector3.zero;
	public GameCounter counter;

	void Start () {
		// Disable if we don't support image effects.
		psychoFxMat = CheckShaderAndCreateMaterial(psychoFx, psychoFxMat);	
		
		triggers = FindObjectsOfType(typeof(MushroomTrigger)) as MushroomTrigger[];
		
		// The composite reads this material's main texture every frame, so the component stops
		// without it.
		if(! substanceNoiseMaterial) {
			Debug.LogWarning("Please assign the MothNoise material to Substance Noise Material to make the Psycho FX work. Thanks.");
			enabled = false;
		}
	}
 
	/// <summary>
	/// Needs rtA, rtB and s2 already fetched by the caller. It overwrites s, which is why the
	/// untouched frame is first saved to s2 and later bound as _CopiedMainTex.
	/// </summary>
	void RenderMushrooms2ndTime(RenderTexture s)
	{		
		#region mushrooms second time
		// store src in s2;
		Graphics.Blit(s, s2);
		// Pass 1 fills s before the mushrooms are drawn over it.
		Graphics.Blit(null, s, psychoFxMat, 1);
		
		// The main camera is borrowed for one replacement render. Its clear flags and culling mask
		// are saved here and restored right after, and targetTexture is reset to null so later
		// rendering goes to the screen again.
		CameraClearFlags cf = camera.clearFlags;
		LayerMask cm = camera.cullingMask;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.targetTexture = s;
		
		// traverse hierarchy again and render with replacement shader
		camera.cullingMask = mushroomLayers.value;
		if(mushroomsReplacement) {
			camera.RenderWithShader(mushroomsReplacement, "RenderType");
		}
		camera.cullingMask = cm;
		camera.targetTexture = null;
		camera.clearFlags = cf;

		// do blurring
		// downsample to RT that is half the size
		Graphics.Blit(s, rtA);
		// One blur round (pass 3, then pass 4) with a wider offset than PsychedelicEffect's 1.5;
		// the result ends in rtA, which becomes _Mushrooms.
		psychoFxMat.SetFloat("_Ofs", 2.5f);
		Graphics.Blit(rtA, rtB, psychoFxMat, 3);
		Graphics.Blit(rtB, rtA, psychoFxMat, 4);
		#endregion		
	}
 
	RenderTexture s2, rtA, rtB;
	Transform closestShroom;
	Vector2 aspect2;
	float timeOffset;
	
	void OnRenderImage (RenderTexture s, RenderTexture d) {
		psychoFxMat = CheckShaderAndCreateMaterial(psychoFx, psychoFxMat);
		// GetComponent runs every frame and requires a PsychedelicEffect on this object; its peak
		// of about 0.56 becomes about 1.4 here.
		intensity = GetComponent<PsychedelicEffect>().intensity*2.5f;
			
		// Height over width; for example, 1920×1080 gives (1, 0.5625).
		aspect2 = new Vector2(1, 1.0f * s.height / (1.0f * s.width));
		
		if(psychoFxMat)
		{
			// in case of psycho FX we need to generate the "mushrooms" mask
			// WAY too many render textures for top speed :)
			rtA = RenderTexture.GetTemporary(s.width / 2, s.height / 2);
			rtB = RenderTexture.GetTemporary(s.width / 2, s.height / 2);
			// Full size because it holds the untouched frame that the composite samples.
			s2 = RenderTexture.GetTemporary(s.width, s.height);

			RenderMushrooms2ndTime(s);		
			
			#region FX
			psychoFxMat.SetVector ("_AspectCorrect", aspect2);
			psychoFxMat.SetTexture ("_CrystUvTex", crystalize);
			
			psychoFxMat.SetTexture ("_Psychedelic", psychoOverlay);
			psychoFxMat.SetTexture ("_Vignette", vignette);
			psychoFxMat.SetTexture ("_Mushrooms", rtA);
			psychoFxMat.SetTexture ("_RainbowTex", rainbow);
			psychoFxMat.SetTexture ("_SubstanceNoise", substanceNoiseMaterial.mainTexture);
			psychoFxMat.SetVector ("_ReferencePoint", referencePoint);	
			psychoFxMat.SetTexture ("_CopiedMainTex", s2);
			psychoFxMat.SetVector("_Intensity", new Vector2(intensity, 1.0f - intensity));

			Graphics.Blit (s, d, psychoFxMat, 2);
			
			#endregion
			
			RenderTexture.ReleaseTemporary(rtA);
			RenderTexture.ReleaseTemporary(rtB);
			RenderTexture.ReleaseTemporary(s2);
			
		} else {
			// directly copy to destination
			Graphics.Blit (s, d);
		}

	}
	
	void AddLines (RenderTexture dest) {
		if (closestShroom == null)
			return;
	
		RenderTexture.active = dest; 

		GL.PushMatrix();
		// orthogonal projection
		psychoFxMat.SetPass(5);
		
		int n = 20;
		
		// draw lines from screen center to foreground objects
		GL.LoadOrtho();
		
		GL.Begin(GL.LINES);
		
		Vector3 cam = camera.WorldToViewportPoint (closestShroom.position);
		
		timeOffset += Time.deltaTime*5 * intensity;
        float circleMyAngle = timeOffset * 0.3f;
		float t = (Mathf.PingPong(Time.time*0.07f, 0.075f) + 0.15f);
		
        for (int i = n; i > 0; i--) {//n to 0
			float sine = Mathf.Sin (circleMyAngle) * t * aspect2.y;
			float cosine = Mathf.Cos (circleMyAngle) * t * aspect2.x;
		
			// soft inside
			var pos = cam+ Vector3.right*sine + Vector3.up*cosine;
			var pos2 =cam+ Vector3.right*sine*(2.0f+intensity*3.0f)  + Vector3.up*cosine*(2.0f+intensity*3.0f);
			
			GL.Vertex3(pos.x, pos.y, 0.0f);
			GL.Vertex3(pos2.x, pos2.y, 0.0f);
			
            circleMyAngle += 1.0f / (n * 1.0f) * (Mathf.PI * 2.0f);
        }		

		GL.End();
		GL.PopMatrix();
	}

	/// <summary>
	/// Called every frame, so an existing material with the same shader is returned unchanged. A
	/// missing shader disables the component, while an unsupported one only returns null. Otherwise
	/// a new material is made, hidden and never saved with the scene.
	/// </summary>
	private Material CheckShaderAndCreateMaterial (Shader s, Material m2Create) 
	{
		if (m2Create && (m2Create.shader == s))
			return m2Create; 
		
		if (!s) {
			Debug.Log("Missing shader in " + ToString ());
			enabled = false;
			return null;
		}
		
		if (!s.isSupported) {
			Debug.LogError("The shader " + s.ToString() + " on effect "+ToString()+" is not supported on this platform!");
			return null;
		}
		
		m2Create = new Material (s);	
		m2Create.hideFlags = HideFlags.HideAndDontSave;		
		if (m2Create) 
			return m2Create;
		else 
			return null;
	}
}
