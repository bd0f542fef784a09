using UnityEngine;

[ExecuteInEditMode]
public class SunLight : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Publishes this light's forward vector to all shaders, also in the editor.
		Shader.SetGlobalVector("_WorldSunLight", transform.forward);
	}
}
