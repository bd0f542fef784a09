/*
 * Draws caustics over the camera's opaque image as a full-screen pass. Each render, OnRenderImage
 * builds four world-space rays from the camera to the far-plane corners of its frustum and hands
 * them to the shader. Along with the camera position, the procedural caustic texture, tiling,
 * intensity and an attenuation center, it then draws a textured quad through CustomGraphicsBlit.
 * Start falls back to an object named MainWaterTile when no center is set, and disables the effect
 * if the material or the center is missing.
 */
using UnityEngine;

public class GrottoCaustics : MonoBehaviour {
    public ProceduralMaterial substanceCausticMaterial;

    public Transform causticsCenter;
    public Shader causticsShader;

    Material causticsM;
    private float yRenderOfs = 0.0f;

    public float tiling = 0.1f;
    public float intensity = 0.1f;
    public float maxDistanceSquared = 96.0f;

    private float CAMERA_NEAR = 0.5f;
    private float CAMERA_FAR = 50.0f;
    private float CAMERA_FOV = 60.0f;
    private float CAMERA_ASPECT_RATIO = 1.333333f;

    void Start () {
        causticsM = CheckShaderAndCreateMaterial(causticsShader, causticsM);

        if (!causticsCenter) {
            var water = GameObject.Find("MainWaterTile");
            if (water) {
                causticsCenter = water.transform;
            }
        }

        if (!causticsM || !causticsCenter) {
            enabled = false;
            return;
        }
    }

    [ImageEffectOpaque]
    void OnRenderImage(RenderTexture source, RenderTexture destination){
        // The helper returns the cached material unless the shader field changed, so a swapped
        // shader gets a new material.
        causticsM = CheckShaderAndCreateMaterial(causticsShader, causticsM);

        bool allowHDR = true;

        if (allowHDR)
        {
            CAMERA_NEAR = camera.nearClipPlane;
            CAMERA_FAR = camera.farClipPlane;
            CAMERA_FOV = camera.fieldOfView;
            CAMERA_ASPECT_RATIO = camera.aspect;
        }

        // The OR keeps any depth modes already requested while adding Depth.
        camera.depthTextureMode |= DepthTextureMode.Depth;

        float invertFovMul = 1.0f;

        yRenderOfs = 0.0f;
        // On Windows, yRenderOfs 1 flips the quad vertically, and invertFovMul swaps the top and
        // bottom corner rays to match.
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer
        ) {
            yRenderOfs = 1.0f;
            invertFovMul = -1.0f;
        }

        Matrix4x4 frustumCorners = Matrix4x4.identity;
        
        Vector4 col3 = Vector4.zero;
        Vector3 t = Vector3.zero;
        float camFov = CAMERA_FOV * .5f;
        // These are the half-extents of the near plane. For example, near 0.5 and fov 60 give tan
        // 30° ≈ 0.577, so toTop ≈ 0.289 and, at aspect 1.333, toRight ≈ 0.385.
        Vector3 toRight = camera.transform.right * CAMERA_NEAR * Mathf.Tan (camFov * Mathf.Deg2Rad) * CAMERA_ASPECT_RATIO;
        Vector3 toTop = camera.transform.up * CAMERA_NEAR * Mathf.Tan (camFov * Mathf.Deg2Rad);

        Vector3 topLeft = camera.transform.forward * CAMERA_NEAR - toRight + invertFovMul * toTop;
        // This scales the corner ray to reach the far plane. With those numbers, |topLeft| ≈
        // 0.694, and 0.694·50/0.5 ≈ 69.4. All four corners are symmetric, so this one length is
        // reused for each.
        float camScale = topLeft.magnitude * CAMERA_FAR/CAMERA_NEAR;

        topLeft.Normalize();
        topLeft *= camScale; 

        Vector3 topRight = camera.transform.forward * CAMERA_NEAR + toRight + invertFovMul * toTop;
        topRight.Normalize();
        topRight *= camScale; 

        Vector3 bottomRight = camera.transform.forward * CAMERA_NEAR + toRight - invertFovMul * toTop;
        bottomRight.Normalize();
        bottomRight *= camScale; 

        Vector3 bottomLeft = camera.transform.forward * CAMERA_NEAR - toRight - invertFovMul * toTop;
        bottomLeft.Normalize();

        bottomLeft *= camScale; 

        // Rows are TL, TR, BR, BL. The quad below gives each vertex a z equal to its corner's row
        // here: BL 3, BR 2, TR 1, TL 0.
        frustumCorners.SetRow(0, topLeft);
        frustumCorners.SetRow(1, topRight);
        frustumCorners.SetRow(2, bottomRight);
        frustumCorners.SetRow(3, bottomLeft);
        
        causticsM.SetMatrix("_FrustumCornersWS", frustumCorners);
        causticsM.SetVector("_CameraWS", camera.transform.position);

        causticsM.SetTexture("_Caustics", substanceCausticMaterial.mainTexture);

        causticsM.SetFloat("_Tiling", tiling);
        causticsM.SetFloat("_Intensity", intensity);

        causticsM.SetVector("_CenterForAttenuation", causticsCenter.position);
        // The value is passed unchanged; no squaring happens here.
        causticsM.SetFloat("_MaxDist", maxDistanceSquared);

        CustomGraphicsBlit(source, destination, causticsM, 0);
    }

    void CustomGraphicsBlit (RenderTexture source, RenderTexture dest, Material fxMaterial, int passNr = 0) {
        // Drawing goes into dest with source bound as _MainTex. LoadOrtho maps the quad's 0..1
        // coordinates to the full target.
        RenderTexture.active = dest;
        
        fxMaterial.SetTexture("_MainTex", source);
        
        GL.PushMatrix ();
        GL.LoadOrtho ();
        
        fxMaterial.SetPass(passNr);
        
        GL.Begin (GL.QUADS);
        
        GL.MultiTexCoord2 (0, 0.0f, 0.0f); 
        GL.Vertex3 (0.0f, yRenderOfs, 3.0f); // BL
        
        GL.MultiTexCoord2 (0, 1.0f, 0.0f); 
        GL.Vertex3 (1.0f, yRenderOfs, 2.0f); // BR
        
        GL.MultiTexCoord2 (0, 1.0f, 1.0f); 
        GL.Vertex3 (1.0f, 1-yRenderOfs, 1.0f); // TR
        
        GL.MultiTexCoord2 (0, 0.0f, 1.0f); 
        GL.Vertex3 (0.0f, 1-yRenderOfs, 0.0f); // TL
        
        GL.End ();
        GL.PopMatrix ();
    }

    // checks if a shader exists and if it can run on this graphics card
    // returns a new material using a given shader
    private Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
    {
        if (m2Create && m2Create.shader == s)
            return m2Create;

        // A missing shader disables the component. An unsupported one only logs and returns null,
        // which makes Start disable it.
        if (!s)
        {
            Debug.Log("Missing shader in " + ToString());
            enabled = false;
            return null;
        }
        if (!s.isSupported)
        {
            Debug.LogError("The shader " + s.ToString() + " on effect " + ToString() + " is not supported on this platform!");
            return null;
        }

        m2Create = new Material(s);
        m2Create.hideFlags = HideFlags.DontSave;

        if (m2Create)
            return m2Create;
            
        return null;
    }

}
