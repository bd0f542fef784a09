/*
 * On activation, kills the player through the scene's PlayerManager, found once in Awake, using
 * the configured body and the default death type.
 */
using UnityEngine;

public class DeathTrigger : BaseTrigger {
	public PlayerManager.PlayerType deathBody;
	
	private PlayerManager player;
	// Use this for initialization
	void Awake () {
		base.Awake();
		player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
	}
	protected override void Start () {
		base.Start();
	}

	
	protected override void StartActivation()
	{
		print ("deathtrigger");
		player.Death(deathBody,PlayerManager.DeathType.DEFAULT);
	}
}
