/*
 * Shared activation logic for scene triggers, where each subclass supplies StartActivation and the
 * base decides when it runs. A firing comes from startup, a tagged collider entering or leaving,
 * an interactive call or another trigger's chain, and goes ahead only while activated. It then
 * optionally waits startDelay, runs the subclass action, disables itself if one-shot, and finally
 * activates, fires and disables the linked triggers. Disabling also turns off the object's
 * collider and cancels a pending delayed firing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseTrigger : MonoBehaviour {
	
	public enum TriggerType {
		INTERACTIVE,
		TRIGGER,
		STARTUP,
		OTHER
	}
	
	public enum TriggerColliderType {
		ONENTER,
		ONEXIT,
		BOTH
	}
	
	//add moth/headtrigger in inspector!
	public enum TriggerBody {
		MOTH,
		MOTHHEAD,
		BOTH
	}
	
	public enum MothAction {
		NONE,
		LAND,
		PUSH,
		ATTACK,
	}
	
	public enum MothHeadAction {
		NONE,
		LIFT,
		PUSH,
		HIT
	}
	
	
	public TriggerType triggerType;
	public string triggerTag;
	public TriggerColliderType triggerColliderType;
	public TriggerBody triggerBody;
	public MothAction mothAction;
	public GameObject mothInteractionPoint;
	public MothHeadAction mothHeadAction;
	public GameObject mothHeadInteractionPoint;
	public float startDelay;
	public bool oneShot;
	public bool activatedAtStart = true;
	public List<AfterStartTrigger> activateOtherTriggers = new List<AfterStartTrigger>();
	public List<AfterStartTrigger> disableOtherTriggers = new List<AfterStartTrigger>();
	public List<AfterStartTrigger> triggerOtherTriggers = new List<AfterStartTrigger>();
	
	/// <summary>
	/// Gate checked by Trigger; while false, every firing request is ignored.
	/// </summary>
	private bool activated = false;
	
	protected abstract void StartActivation ();
	
	protected virtual void Awake ()
	{
		activated = activatedAtStart;
		if (!activatedAtStart) {
			Disable();
		}
	}
	
	protected virtual void Start () {
		// Startup triggers are forced on and one-shot, so they fire once here even if
		// activatedAtStart was false.
		if (triggerType == TriggerType.STARTUP) {
			activated = true;
			oneShot = true;
			Trigger();
		}
	}
	
	public void InteractiveTrigger ()
	{
		if (triggerType == TriggerType.INTERACTIVE) {
			Trigger();
		}
	}
	
	
	private void Trigger ()
	{
		if (activated) {
			if (startDelay > 0) {
				// Started by name so that Disable can stop it with StopCoroutine using the same
				// string.
				StartCoroutine ("DelayActivation");
			} else {
				TriggerActivation();
			}
		}
	}
	
	private IEnumerator DelayActivation ()
	{
		yield return new WaitForSeconds(startDelay);
		TriggerActivation();
	}
	
	private void TriggerActivation ()
	{
		StartActivation();
		// Disabling comes after the action, so a one-shot still performs its effect once.
		if (oneShot) {
			Disable();
		}
		EndActivation ();
	}
	
	private void EndActivation ()
	{
		// Order matters: targets are activated first, then fired, then disabled. A trigger in both
		// the activate and trigger lists can fire now, and one in both the trigger and disable
		// lists loses any delayed firing it just started.
		foreach (AfterStartTrigger afterTrigger in activateOtherTriggers) {
			if (null != afterTrigger && null != afterTrigger.trigger && afterTrigger.trigger.GetComponent<BaseTrigger>()) {
				afterTrigger.trigger.GetComponent<BaseTrigger>().Activate();
			}
		}	
		foreach (AfterStartTrigger afterTrigger in triggerOtherTriggers) {
			if (null != afterTrigger && null != afterTrigger.trigger && afterTrigger.trigger.GetComponent<BaseTrigger>()) {
				// OutsideTrigger only fires targets of type OTHER.
				afterTrigger.trigger.GetComponent<BaseTrigger>().OutsideTrigger();
			}
		}			
		foreach (AfterStartTrigger afterTrigger in disableOtherTriggers) {
			if (null != afterTrigger && null != afterTrigger.trigger && afterTrigger.trigger.GetComponent<BaseTrigger>()) {
				afterTrigger.trigger.GetComponent<BaseTrigger>().Disable();
			}
		}
	}
	
	public void Activate () 
	{
		activated = true;
		if (GetComponent<Collider>()) {
			GetComponent<Collider>().enabled = true;
		}
	}
	
	public bool IsActivated ()
	{
		return activated;
	}
	
	public void Disable () 
	{
		activated = false;
		StopCoroutine ("DelayActivation");
		if (GetComponent<Collider>()) {
			GetComponent<Collider>().enabled = false;
		}
	}
	
	public bool IsInteractiveTrigger ()
	{
		if (triggerType == TriggerType.INTERACTIVE) {
			return true;
		}
		return false;
	}
	

	
	public void OnTriggerEnter (Collider c)
	{
		// ONEXIT triggers ignore entry and ONENTER triggers ignore exit; BOTH fires on each.
		if (triggerType == TriggerType.TRIGGER && 
		c.gameObject.tag == triggerTag && triggerColliderType != TriggerColliderType.ONEXIT) {
			Trigger ();
		}
	}
	
	public void OnTriggerExit (Collider c)
	{
		if (triggerType == TriggerType.TRIGGER && 
		c.gameObject.tag == triggerTag && triggerColliderType != TriggerColliderType.ONENTER) {
			Trigger ();
		}
	}	
	
	public void OutsideTrigger ()
	{
		print(gameObject.name+" "+triggerType.ToString());
		if (triggerType == TriggerType.OTHER) {
			print ("outTrigger");
			Trigger ();
		}
	}
}

[System.Serializable]
public class AfterStartTrigger {
	public GameObject trigger;
}
