/*
 * Draws a full-screen tinted rectangle in OnGUI, and optionally colors a material, with an alpha
 * that moves toward a target at a rate that makes the fade take the given duration. The FadeIn and
 * FadeOut overloads set the target, duration, direction and color, Update advances the alpha, and
 * OnGUI paints it. The static Main helpers go through one cached scene instance.
 */
using System.Collections;
using UnityEngine;

public class CameraFade : MonoBehaviour {

    private Texture2D fadeTexture;

    public Material fadeMaterial;

    public float startAlpha = 1.0f;
    
    public bool startAsFadedOut;
    public Color defaultFade = Color.black;
    public float fadeDuration = 2.0f;
    public int guiDepth = -1000;

    public bool fadeIntoScene = true;
    public float stayBlackForDuration = 1.0f;


    /// <summary>
    /// Kept between 0 and 1 by Mathf.Clamp01, and OnGUI draws nothing once it reaches 0.
    /// </summary>
    private float currentAlpha = 1.0f;
    /// <summary>
    /// -1 lowers alpha to fade into the scene, and 1 raises it to fade out.
    /// </summary>
    private int fadeDirection = -1;
    private GUIStyle backgroundStyle = new GUIStyle();
    private Color alphaColor = new Color();

    private float currentDuration;
    private float targetAlpha;

    /// <summary>
    /// The alpha distance to cover is fixed when a fade starts, so the per-frame step stays
    /// constant.
    /// </summary>
    private float alphaDifference;
    private static CameraFade cameraFade;
    private Texture2D dummyTex;

    private float savedDeltaTime = 0.0f;


    public void FadeIn(float duration, float to)
    {
        alphaColor = defaultFade;
        currentDuration = duration;
        targetAlpha = to;
        // For example, alpha 1, target 0 and duration 2 give a difference of 1, so Update removes
        // 0.5 alpha per second and reaches 0 after 2 seconds.
        alphaDifference = Mathf.Clamp01(currentAlpha - targetAlpha);
        fadeDirection = -1;
    }

    public void FadeIn()
    {
        FadeIn(fadeDuration, 0.0f);
    }


    public void FadeIn(float duration, float to, Color color)
    {
        // The color is set after the base overload because that overload resets alphaColor to
        // defaultFade.
        FadeIn(duration, to);
        alphaColor = color;
    }


    public void FadeIn(float duration, Color color)
    {
        FadeIn(duration, 0.0f, color);
    }

    public void FadeIn(float duration)
    {
        FadeIn(duration, 0.0f);
    }

    public void FadeOut(float duration, float to)
    {
        alphaColor = defaultFade;
        currentDuration = duration;
        targetAlpha = to;
        alphaDifference = Mathf.Clamp01(targetAlpha - currentAlpha);

        fadeDirection = 1;

    }

    public void FadeOut()
    {
        FadeOut(fadeDuration, 1.0f);
    }

    public void FadeOut(float duration)
    {
        FadeOut(duration, 1.0f);
    }


    public void FadeOut(float duration, float to, Color color)
    {
        FadeOut(duration, to);
        alphaColor = color;
    }


    public void FadeOut(float duration, Color color)
    {
        FadeOut(duration, 1.0f, color);
    }


    public static void FadeInMain(float duration, Color color)
    {
        CameraFade.GetInstance().FadeIn(duration, color);
    }

    public static void FadeInMain(float duration, float to)
    {
        CameraFade.GetInstance().FadeIn(duration, to);
    }

    public static void FadeInMain()
    {
        CameraFade.GetInstance().FadeIn();
    }

    public static void FadeInMain(float duration)
    {
        CameraFade.GetInstance().FadeIn(duration);
    }

    public static void FadeOutMain(float duration, float to)
    {
        CameraFade.GetInstance().FadeOut(duration, to);
    }

    public static void FadeOutMain()
    {
        CameraFade.GetInstance().FadeOut();
    }

    public static void FadeOutMain(float duration)
    {
        CameraFade.GetInstance().FadeOut(duration);
    }

    public static void FadeOutMain(float duration, Color color)
    {
        CameraFade.GetInstance().FadeOut(duration, color);
    }

    public static void FadeInOut()
    {
        CameraFade.GetInstance().FadeOut();
        // The coroutine waits currentDuration, which FadeOut has just set, so the fade-in starts
        // when the fade-out is due to finish.
        CameraFade.GetInstance().StartCoroutine(CameraFade.GetInstance().FadeInAgain());
    }


    public static CameraFade GetInstance()
    {
        // The instance is looked up once with FindObjectOfType and cached; if none exists, an
        // error is logged and null is returned.
        if (!cameraFade)
        {
            cameraFade = (CameraFade)FindObjectOfType(typeof(CameraFade));
            if (cameraFade == null)
                Debug.LogError("No Camerfade in scene.");
        }

        return cameraFade;
    }

    
    // Use this for initialization
    public void Start()
    {

        dummyTex = new Texture2D(1, 1);
        dummyTex.SetPixel(0, 0, Color.clear);

        fadeTexture = new Texture2D(1, 1);
        fadeTexture.SetPixel(1, 1, Color.white);
        fadeTexture.Apply();

        // The white texture is the label background, so GUI.color in OnGUI alone decides the drawn
        // color.
        backgroundStyle.normal.background = fadeTexture;
        currentAlpha = startAlpha;

        alphaColor = defaultFade;
        alphaColor.a = currentAlpha;
        if (fadeMaterial)
            fadeMaterial.color = alphaColor;

        if (fadeIntoScene)
            FadeIn();
    }



    public IEnumerator FadeInAgain()
    {
        yield return new WaitForSeconds(currentDuration);
        FadeIn();
    }


    // Update is called once per frame
    public void Update()
        {

            // pause on black for a bit
            if (savedDeltaTime < stayBlackForDuration)
            {
                // Time is added only up to the hold length and is never reset, so the hold delays
                // only the first fade-in.
                savedDeltaTime += Time.deltaTime;
            }

        // Fade-ins wait for the hold and fade-outs do not; each branch stops once alpha reaches or
        // passes its target.
        if ((fadeDirection == -1 && currentAlpha > targetAlpha && stayBlackForDuration <= savedDeltaTime) || (fadeDirection == 1 && currentAlpha < targetAlpha))
        {

        currentAlpha += fadeDirection * alphaDifference * (Time.deltaTime / currentDuration);
            currentAlpha = Mathf.Clamp01(currentAlpha);
            alphaColor.a = currentAlpha;
            if (fadeMaterial)
                fadeMaterial.color = alphaColor;
        }

    }


    public void OnGUI()
        {       
            if (currentAlpha > 0)
            	{
           			alphaColor.a = currentAlpha;

	                GUI.color = alphaColor;
	                GUI.depth = guiDepth;
	                // The rectangle overhangs the screen by 10 pixels on every side so no edge
	                // stays uncovered, and the default depth of -1000 draws it in front of GUI
	                // with a higher depth.
	                GUI.Label(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), dummyTex, backgroundStyle);
		        }
    	}
}
