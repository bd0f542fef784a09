// Working replacement of the iTween extension methods (not iTween): tweens started from a GameObject,
// and the per-frame updates that ease an object toward a target that may move.
using System;
using UnityEngine;

public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic }

public static class iTweenExtensions
{
    // The least an update moves (units or degrees per second), so that the easing arrives.
    const float MinSpeed = 0.05f, MinTurnSpeed = 1f;

    public static void MoveTo(this GameObject target, Vector3 position, float time, float delay, EaseType easeType = EaseType.linear)
    {
        iTween.EaseType ease = (iTween.EaseType)Enum.Parse(typeof(iTween.EaseType), easeType.ToString());
        iTween.MoveTo(target, iTween.Hash("position", position, "time", time, "delay", delay, "easetype", ease));
    }

    public static void MoveTo(this GameObject target, Vector3[] path, float time, float delay)
    {
        iTween.MoveTo(target, iTween.Hash("path", path, "time", time, "delay", delay, "easetype", iTween.EaseType.linear));
    }

    /// Called every frame: covers this frame's share (deltaTime / time) of the way left, at least
    /// a small step, and lands exactly on the target once it is within the step.
    public static void MoveUpdate(this GameObject target, Vector3 position, float time)
    {
        Transform t = target.transform;
        float left = Vector3.Distance(t.position, position);
        float step = time <= 0 ? left : Mathf.Max(left * Mathf.Min(1, Time.deltaTime / time), MinSpeed * Time.deltaTime);
        t.position = Vector3.MoveTowards(t.position, position, step);
    }

    /// Called every frame: turns toward the world euler angles as MoveUpdate moves.
    public static void RotateUpdate(this GameObject target, Vector3 eulerAngles, float time)
    {
        Transform t = target.transform;
        Quaternion to = Quaternion.Euler(eulerAngles);
        float left = Quaternion.Angle(t.rotation, to);
        float step = time <= 0 ? left : Mathf.Max(left * Mathf.Min(1, Time.deltaTime / time), MinTurnSpeed * Time.deltaTime);
        t.rotation = Quaternion.RotateTowards(t.rotation, to, step);
    }

    public static void RotateTo(this GameObject target, Vector3 eulerAngles, float time, float delay)
    {
        iTween.RotateTo(target, iTween.Hash("rotation", eulerAngles, "time", time, "delay", delay));
    }
}
