using UnityEngine;

/// <summary>
/// Helpers shared by the image effects.
/// </summary>
public static class Fx {

	/// <summary>
	/// Checks that a shader exists and can run here and returns a material using it. The existing
	/// material is reused while its shader is unchanged; a missing shader switches the effect off.
	/// </summary>
	public static Material CheckShaderAndCreateMaterial(Shader s, Material m2Create, MonoBehaviour effect)
	{
		if (m2Create && m2Create.shader == s)
			return m2Create;

		if (!s) {
			Debug.Log("Missing shader in " + effect.ToString());
			effect.enabled = false;
			return null;
		}

		if (!s.isSupported) {
			Debug.LogError("The shader " + s.ToString() + " on effect " + effect.ToString() + " is not supported on this platform!");
			return null;
		}

		m2Create = new Material(s);
		m2Create.hideFlags = HideFlags.DontSave;
		return m2Create;
	}
}
