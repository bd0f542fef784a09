// Stand-in for WaterBase of Unity's Standard Assets water: only the member RippleGen uses.
using UnityEngine;

public class WaterBase : MonoBehaviour
{
    public Material sharedMaterial;
}
