using UnityEngine;
using System.Collections;

public class LoadLevelTrigger : BaseTrigger {
	
	public bool sceneMissing;
	//int level to load
	public int levelToLoad;
	//string of level name to load
	public string levelName = "None";
	public Color fadeColor = Color.black;
	
	protected override void Start () {
		base.Start ();
		if(sceneMissing)
		{
		}
	}
	
	override protected void StartActivation()//when triggered, fade and go to level
	{
		Debug.Log("Fading");
		// The fade length matches the two second wait below, so the level loads only once the
		// screen is covered.
		CameraFade.FadeOutMain(2f,fadeColor);
		StartCoroutine(WaitUntilFadeDone(2.0f));
	}

	IEnumerator WaitUntilFadeDone(float delay) 
	{
        yield return new WaitForSeconds(delay);
       	// Loads by name, so levelToLoad is never used and levelName must match a scene in the
       	// build.
       	Application.LoadLevel(levelName);
   	}
}
