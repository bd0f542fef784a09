/*
 * Passes this child trigger's enter events to the DeathZone on its parent object.
 */
using UnityEngine;

public class DeathZoneHelper : MonoBehaviour
{
    private DeathZone deathZone;

    private void Awake()
    {
        deathZone = transform.parent.GetComponent<DeathZone>();
    }

    private void OnTriggerEnter(Collider c)
    {
        deathZone.OnTriggerEnter(c);
    }
}
