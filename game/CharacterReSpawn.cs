using UnityEngine;
using System.Collections;

public class CharacterReSpawn : MonoBehaviour 
{
	/// <summary>
	/// The layers that will call no respawn and setdown the respawn state
	/// </summary>
	public LayerMask noReSpawnLayers;
	
	/// <summary>
	/// The minimum distance between re spawn points.
	/// </summary>
	public float minimumDistanceBetweenReSpawnPoints = 0.5f;
	/// <summary>
	/// The time between re spawn checks.
	/// </summary>
	public float timeBetweenReSpawnChecks  = 1.0f;
	
    
    
    /// <summary>
    /// The last position of re spawn
    /// </summary>
    private Vector3 lastReSpawnPosition;
    
    /// <summary>
    /// The last rotation of re spawn
    /// </summary>
    private Quaternion lastReSpawnRotation;
    
    /// <summary>
    /// The target character radius.
    /// </summary>
    private float characterRadius;
    
    /// <summary>
    /// The target character
    /// </summary>

	private CharacterController  target = null;


    /// <summary>
    /// The re spawn node for spiting out the initial position 
    /// </summary>
    private GameObject spawnNode;

    
    /// <summary>
    /// Sets the target.
    /// </summary>
    /// <param name='target'>
    /// Target.
    /// </param>
    public void SetTarget(CharacterController target)
    {
    	
        // This must be called before the coroutine runs, since UpdateReSpawnState and
        // SetReSpawnState dereference target.
        this.target = target;

        characterRadius = target.radius;
		
		
        // One node is created and then reused if the target changes.
        if(!spawnNode)
            spawnNode = new GameObject("MothHeadSpawnNode");
        
        spawnNode.transform.position = target.transform.position;
        spawnNode.transform.rotation = target.transform.rotation;
        
        //we untimately stop and recall this function if we change target
        StopCoroutine("UpdateReSpawnState");
        // The string form is needed so that StopCoroutine by name can cancel the previous loop and
        // avoid two loops running.
        StartCoroutine("UpdateReSpawnState");
    }
    
    /// <summary>
    /// re spawns to the last known good position.
    /// </summary>
    public void ReSpawn()
    {
        // This calls SetTarget first; until then spawnNode is null.
        transform.position = spawnNode.transform.position;
        transform.rotation = spawnNode.transform.rotation;
    }
    
    /// <summary>
    /// Updates the re spawn state.
    /// </summary>
    IEnumerator UpdateReSpawnState()
    {
        while(true)
        {
            
            // lastReSpawnPosition starts at the origin, so the first check succeeds unless the
            // target is within the minimum distance of it.
            if(Vector3.Distance(target.transform.position, lastReSpawnPosition) > minimumDistanceBetweenReSpawnPoints)
            {
                SetReSpawnState();
            }
            yield return new WaitForSeconds(timeBetweenReSpawnChecks);
        }
    }

	void Awake()
	{
	
	}
    
    /// <summary>
    /// Sets the re spawn state.
    /// </summary>
    void SetReSpawnState()
    {
        // A point is saved only when the character is grounded and its radius sphere touches none
        // of noReSpawnLayers.
        if(!Physics.CheckSphere(target.transform.position, characterRadius, noReSpawnLayers.value) && target.isGrounded)
        {
            spawnNode.transform.position = target.transform.position;
            spawnNode.transform.rotation = target.transform.rotation;
            lastReSpawnPosition = target.transform.position;
            lastReSpawnRotation = target.transform.rotation;
        }
    }
    
    /// <summary>
    /// Gets the spawn node.
    /// </summary>
    /// <returns>
    /// The spawn node.
    /// </returns>
    public GameObject GetSpawnNode()
    {
        return spawnNode;
    }

}
