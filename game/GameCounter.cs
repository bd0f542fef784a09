/*
 * Keeps a count of finished games in PlayerPrefs; white noise turns on when a session starts at
 * count 5.
 */
using UnityEngine;

public class GameCounter : MonoBehaviour {
	private int counter;
	private bool whitenoise;
	// Use this for initialization
	void Start () 
	{
		counter = PlayerPrefs.GetInt("GameCounter",0);
		if(counter == 5)
			whitenoise = true;
	}
	
	public bool GetWhiteNoise()
	{
		return whitenoise;
	}
	
	public void FinishedGame()
	{
		// After 20 the count restarts at 1.
		if(counter == 20)
			counter = 0;
		counter++;
		
		PlayerPrefs.SetInt("GameCounter",counter);
	}
	
	void OnGUI()
	{
		GUILayout.Label(counter + "/5");
	}
}
