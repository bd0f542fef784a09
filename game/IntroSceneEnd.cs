/*
 * Entry points for the intro sequence. StartIntro plays the intro animation and audio, activates
 * the moth, enables skipping and swaps the menu panel for the title panel. FadeOut marks the
 * ending and fades to white, and EndIntro stops the animation and loads the grotto scene.
 */
using UnityEngine;

public class IntroSceneEnd : MonoBehaviour {

	public bool isEnding = false;

	public GameObject beeKeeper;
	public AudioSource audio1;
	public GameObject moth;
	public SkipIntro skip;
	public UIPanel menuPanel, titlePanel;

	public void FadeOut() {
		isEnding = true;
		CameraFade.FadeOutMain(0.5f, Color.white);
	}
	
	public void EndIntro() {
		animation.Stop();
		Application.LoadLevel("GrottoMasterScene");
	}

	public void BeeKeeperPoint() {
		beeKeeper.animation.Play("AmbientBeehive_point");
	}

	public void StartIntro() {
		animation.Play();
		audio1.Play ();
		moth.SetActiveRecursively(true);
		skip.enabled = true;
		Debug.Log("MenuTrans");
		menuPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		titlePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		// TitleOut is attached so that the title panel is dismissed after its bring-in transition
		// completes.
		titlePanel.AddTempTransitionDelegate(new UIPanelBase.TransitionCompleteDelegate(TitleOut));
	}

	public void TitleOut(UIPanelBase panel, EZTransition transition){
		titlePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);	
	}
}
