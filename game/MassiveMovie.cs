/*
 * Plays an intro movie after the logo animation, then loads the next scene when the movie's audio
 * ends or a key is pressed.
 */
using UnityEngine;
using System.Collections;

public class MassiveMovie : MonoBehaviour {
	public GameObject movie;
	public MovieTexture movTexture;
	public Animation unityLogo;
	public string sceneAfterMovie;
	
	public IEnumerator Start()
	{
		// X scale follows the screen aspect ratio and Y the movie's, both divided by one constant.
		movie.transform.localScale = new Vector3(((float)Screen.width/Screen.height)/1.777778f,((float)movTexture.width/movTexture.height)/1.7777778f,1);
		renderer.material.mainTexture = movTexture;

		yield return new WaitForSeconds(unityLogo.clip.length);
		
		movTexture.Play();
		
		StartCoroutine(WaitForLoad());
		
	}
	public void Update()
	{
		// A key skips even before the movie starts.
		if(Input.anyKeyDown)
		{
			Load();
		}
	}
	IEnumerator WaitForLoad()
	{
		yield return new WaitForSeconds(movTexture.audioClip.length);
		Load();
	}
	private void Load()
	{
		movTexture.Stop();
		StopAllCoroutines();
		Destroy(gameObject);
		Application.LoadLevel(sceneAfterMovie);
	}
}
