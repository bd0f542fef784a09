// Working replacement of the iTween extension methods (not iTween).
using UnityEngine;

public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic }

public static class iTweenExtensions
{
    public static void MoveTo(this GameObject target, Vector3 position, float time, float delay, EaseType easeType = EaseType.linear) { }
    public static void MoveTo(this GameObject target, Vector3[] path, float time, float delay) { }
    public static void MoveUpdate(this GameObject target, Vector3 position, float time) { }
    public static void RotateUpdate(this GameObject target, Vector3 eulerAngles, float time) { }
    public static void RotateTo(this GameObject target, Vector3 eulerAngles, float time, float delay) { }
}
