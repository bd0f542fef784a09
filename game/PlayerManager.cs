/*
 * Coordinates the player rig's moth, moth head and turn camera found among its children. Awake
 * passes them the start state and control scheme, and points the respawn helper at the head's
 * CharacterController. Accepted deaths and the G key fade the screen out; after two seconds all
 * three parts respawn and the screen fades back in. It also remembers the trigger the player is
 * inside and routes interact requests to it, sometimes after a moth landing or attack delay.
 */
using UnityEngine;
using System.Collections;

public class PlayerManager : MonoBehaviour {

	private MothController mothController;
	private MothHeadController mothHeadController;
	private ThirdPersonTurnCamera turnCamera;
	
	private CharacterReSpawn reSpawn;
	
	public enum StartState
	{
		ATTACHED,
		DETACHED
	}
	
	public enum ControlScheme
	{
		CAMERARELATIVE,
		CAMERALOCKED
	}
	
	public enum PlayerType
	{
		MOTH,
		MOTHHEAD
	}
	
	public enum DeathType
	{
		DEFAULT,
		BURNING
	}
	
	
	public StartState startState;
	public ControlScheme controlScheme;
	
	private BaseTrigger currentTrigger;
	
	void Awake () {
		mothController = GetComponentInChildren<MothController>();
		mothHeadController = GetComponentInChildren<MothHeadController>();
		turnCamera = GetComponentInChildren<ThirdPersonTurnCamera>();
		
		mothHeadController.SetStartState(startState);
		turnCamera.SetStartState(startState);
		
		mothHeadController.SetControlScheme(controlScheme);
		turnCamera.SetControlScheme(controlScheme);
		
		reSpawn = GetComponent<CharacterReSpawn>();
		if (reSpawn) {
			reSpawn.SetTarget(mothHeadController.GetComponent<CharacterController>());
		}
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.G)) {
			ReSpawn();
		}
	}
	
	public void Death (PlayerType playerType, DeathType deathType) 
	{
		if (playerType == PlayerType.MOTH) {
			// A moth death counts only while the head is detached; otherwise nothing happens.
			if (!mothHeadController.IsAttached) {
				mothController.Dead();
				ReSpawn();
			}
		} else if (playerType == PlayerType.MOTHHEAD) {
			mothHeadController.Dead();
			ReSpawn();
		}
	}
	
	private void ReSpawn ()
	{
		CameraFade.FadeOutMain(2.0f, Color.black);
		
		StartCoroutine (RespawnAll());
	}

	IEnumerator RespawnAll ()
	{
		yield return new WaitForSeconds(2f);
		mothController.ReSpawn();
		// Needs a CharacterReSpawn on this object, since the spawn node comes from it.
		mothHeadController.ReSpawn(reSpawn.GetSpawnNode().transform);
		turnCamera.ReSpawn();
		CameraFade.FadeInMain(2.0f, Color.black);
	}	
	
	public void EnterTrigger (Collider c) 
	{
		BaseTrigger trigger = c.GetComponent<BaseTrigger>();
		if (trigger) {
			// Only one trigger is tracked; entering another replaces it.
			currentTrigger = trigger;
		}
	}
	
	public void ExitTrigger (Collider c) 
	{
		BaseTrigger trigger = c.GetComponent<BaseTrigger>();
		// Leaving a trigger clears the slot only if it is the tracked one, so exiting an older
		// overlapped trigger keeps the newer one.
		if (trigger == currentTrigger)
		{
			currentTrigger = null;
		}
	}
	
	public void InteractWithTrigger (BaseTrigger.TriggerBody triggerBody)
	{
		if (currentTrigger && currentTrigger.triggerType == BaseTrigger.TriggerType.INTERACTIVE && currentTrigger.IsActivated()) {
			if (currentTrigger.triggerBody == BaseTrigger.TriggerBody.BOTH || currentTrigger.triggerBody == triggerBody) {
				if (triggerBody == BaseTrigger.TriggerBody.MOTH) {
					if (currentTrigger.mothAction == BaseTrigger.MothAction.NONE) {
						currentTrigger.InteractiveTrigger();
					} else if (currentTrigger.mothAction == BaseTrigger.MothAction.LAND) {
						// Fires after the landing's returned duration plus half a second; for
						// example, 1.2 gives 1.7 seconds.
						float duration = mothController.Land(currentTrigger.mothInteractionPoint);
						StartCoroutine(DelayTrigger(duration+0.5f, currentTrigger));
					} else if (currentTrigger.mothAction == BaseTrigger.MothAction.ATTACK) {
						mothController.Attack(currentTrigger.mothInteractionPoint);
						StartCoroutine(DelayTrigger(0.4f, currentTrigger));
					}
				} else if (triggerBody == BaseTrigger.TriggerBody.MOTHHEAD)  {
					// Moth head interact
				}
			}
		}
	}
	
	private IEnumerator DelayTrigger (float time, BaseTrigger trigger) 
	{
		// The trigger is captured when the delay starts, so it fires even if the player has left
		// it; InteractiveTrigger still checks its type, and Trigger checks its activation.
		if (null == trigger) {
			Debug.LogWarning("trying to delay NULL trigger: "+trigger+" (delay time: "+time+")");
		} else {
			yield return new WaitForSeconds(time);
			trigger.InteractiveTrigger();
		}
	}
	
	public MothController GetMothController ()
	{
		return mothController;
	}
}
