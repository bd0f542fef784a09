/*
 * Kills the player when one of its bodies enters this trigger: the tag picks moth or moth head,
 * each flag allows that body's death, and the PlayerManager found in Awake gets the body and this
 * zone's death type.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
    private PlayerManager player;
    public PlayerManager.DeathType deathType;
    //What can die in here
    public bool deathForMoth = true;
    public bool deathForMothHead = true;
    
    private void Awake()
    {
        player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;

        if(!player)
        {
            Debug.LogWarning("Could not find PlayerManager in scene, this means there is no player in scene, turning off deathzone");
        }
    }

    /// <summary>
    /// Public so DeathZoneHelper can forward hits from child triggers.
    /// </summary>
    public void OnTriggerEnter(Collider c)
    {
        if (c.tag == "PlayerMoth")
        {
            if (deathForMoth)
            {
                player.Death(PlayerManager.PlayerType.MOTH, deathType);
            }
        }
        else if (c.tag == "PlayerMothHead")
        {
            if (deathForMothHead)
            {
                player.Death(PlayerManager.PlayerType.MOTHHEAD, deathType);
            }
        }
    }
}
