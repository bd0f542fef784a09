/*
 * Replaces this light's cookie with a render texture that is redrawn every frame by blitting
 * textureIn through one shader pass, with the vignette, the light's original cookie and
 * uvScale/speed passed in as parameters. If Start gets no material or cookieOut is unassigned, the
 * component disables itself and leaves the cookie untouched.
 */
using UnityEngine;

public class CloudsCookieGenerator : MonoBehaviour {
	public Texture2D textureIn;
	public Texture2D vignette;
	public RenderTexture cookieOut;

	public Shader fxShader;

	public Vector2 uvScale = new Vector2(0.5f, 0.5f);
	public float speed = 0.25f;

	Texture originalCookie;

	Material fxMaterial = null;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {

		// Saved before the cookie is replaced, so the shader can still read it as _OriginalCookie.
		originalCookie = light.cookie;

		fxMaterial = Fx.CheckShaderAndCreateMaterial(fxShader, fxMaterial, this);
										  
		if (!fxMaterial || !cookieOut) {
			Debug.LogWarning("Animated cookie fail!", transform);
			enabled = false;
			return;
		}

    	light.cookie = cookieOut;

	}

	void LateUpdate() {

    	fxMaterial.SetTexture("_Vignette", vignette);
		fxMaterial.SetTexture("_OriginalCookie", originalCookie);
    	fxMaterial.SetVector("_Parameter", new Vector4(uvScale.x, uvScale.y, speed, 1.0f) );

		Graphics.Blit (textureIn, cookieOut, fxMaterial, 6);
	    RenderTexture.active = null;

	}	
}
