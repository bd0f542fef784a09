using UnityEngine;

//Allows for list in inspector
[System.Serializable]
public class interlaceRoller : MonoBehaviour {
	
	//Get material scrolling speed
	public float scrollSpeed = 0.1f;
	
	//Initial color
	private Color initialColor;
	/// <summary>
	/// Ranges 0.2 to 1.2 and always scales the saved color, so dimming never compounds.
	/// </summary>
	private float flicker;
	
	//Start stuff
	public virtual void Start ()
	{
		//Save the initial color
		initialColor = renderer.material.GetColor ("_TintColor");			
	}
	
	/// <summary>
	/// Flicker fires on about 30% of frames.
	/// </summary>
	public virtual void Update ()
	{
		//Time offset
		float offset = Time.time * scrollSpeed;
		renderer.material.SetTextureOffset ("_Interlace", new Vector2(0, offset));
		
		//Scale slowly
		float scale = Mathf.Sin(Time.time) * 0.20f;
		// Sine swings scale between -0.2 and 0.2, so Y tiling runs 1.4 to 1.8; pitch below reuses
		// it for 0.8 to 1.2.
		renderer.material.SetTextureScale ("_Interlace", new Vector2(2, +scale + 1.6f));
		
		//Slight interference
		if (!(Random.value < 0.7f))
		{
			//Random offset
			flicker = Random.value + 0.2f;
			
			//Random opacity
			light.intensity = flicker;
			
			//Set color
			renderer.material.SetColor ("_TintColor", new Color ((initialColor.r * flicker), (initialColor.g * flicker), (initialColor.b * flicker), initialColor.a));
		}
		
		//This make the sounds match the scroll speed
		audio.pitch = scale + 1.0f;
	}
}
