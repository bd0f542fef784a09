/*
 * Makes a sound seem to fill a space by moving the child AudioSource each frame to whichever child
 * collider's bounds point lies closest to the player's moth.
 */
using UnityEngine;


public class VolumetricSound : MonoBehaviour 
{
	Collider[] colliders;
	
	AudioSource source;
	
	[HideInInspector] public GameObject volumes;
	
	Transform playerTransform;
	
	float maxDistanceOffset;
	Vector3 closestPoint;

	void Awake () 
	{
		colliders = GetComponentsInChildren<Collider>();
		source = GetComponentInChildren<AudioSource>();
	}
	
	void Start ()
	{
		// Without a PlayerManager the component disables itself, since Update needs the moth
		// transform.
		PlayerManager player = (PlayerManager)FindObjectOfType(typeof(PlayerManager));
		if (player) {
			playerTransform = player.GetMothController().transform;
		} else {
			Debug.LogWarning("There is no playermanager in scene, please make sure there is one attached to the top gameobject of the player (CompletePlayer). Disabling Volumetric sound: "+name);
			enabled = false;
		}
		
		closestPoint = Vector3.zero;
	}

	// Update is called once per frame
	void Update () 
	{
		float minDistance = Mathf.Infinity;
		Vector3 playerPos = playerTransform.position;
		for (int i=0; i<colliders.Length; i++) {
			// A player inside a collider's bounds gets its own position back at distance zero, so
			// the source sits on the player.
			Vector3 cPoint = colliders[i].ClosestPointOnBounds(playerPos);
			float distance = Vector3.Distance(cPoint, playerPos);
			if (distance < minDistance) {
				minDistance = distance;
				closestPoint = cPoint;
			}
		}
		
		source.transform.position = closestPoint;
	}

public GameObject Volumes {
	get {
		return volumes;
	}
	set {
		volumes = value;
	}
}

public Transform PlayerTransform {
	get {
		return playerTransform;
	}
	set {
		playerTransform = value;
	}
}
}
