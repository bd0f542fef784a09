using UnityEngine;

public class MothHeadAttachment : MonoBehaviour
{
    public Vector3 center = Vector3.zero;
    public float radius = 1.0f;

    /// <summary>
    /// True if any collider tagged "PlayerMoth" overlaps the sphere at center, which is an offset
    /// from the transform in world axes.
    /// </summary>
    public bool CanAttach()
    {
        Collider[] c = Physics.OverlapSphere(transform.position + center, radius);

        foreach (Collider col in c)
        {
            if (col.tag == "PlayerMoth")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Draws the same sphere that CanAttach tests.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(this.transform.position + center, radius);
    }
}
