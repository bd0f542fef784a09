using UnityEngine;

//Allows for list in inspector
[System.Serializable]

public class lanriVik : MonoBehaviour {

	//Create variable for start position prefab
	public Transform startPosition;

	//Called when another object enters the trigger collider
	public virtual void OnTriggerEnter(Collider theCollider)
	{
		//Send the player back to the start position
		theCollider.transform.position = startPosition.position;
	}
}
