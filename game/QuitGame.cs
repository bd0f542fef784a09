using UnityEngine;

public class QuitGame : MonoBehaviour {
	public UIPanel panel;
	private bool on;
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(on)
			{
				on = false;
				Screen.lockCursor = true;
				Screen.showCursor = false;
				panel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
			}
			else
			{
				on = true;
				Screen.lockCursor = false;
				Screen.showCursor = true;
				panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			}
		}
	}

	//only quit when were not in  the editor
	void Quit()
	{
#if !UNITY_EDITOR
		Application.Quit();
#endif
	}
}
