/*
 * On start, shows the initial panel by starting its transition in ADD_BACK mode.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour {
	
	public UIPanel initialPanel;
	
	void Awake ()
	{
	}

	// Use this for initialization
	void Start () {
		initialPanel.StartTransition(UIPanelManager.SHOW_MODE.ADD_BACK);
	}
}
