// Working replacement of iTween (not iTween): moves an object over time on the engine's frames.
// A tween is a component on the tweened object; it moves the object in Update on the engine's clock,
// sends "oncomplete" to the object when the move ends, and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutExpo }
    public enum LoopType { none, loop, pingPong }

    Vector3[] path;          // a move: the nodes to pass through (the start is added when it begins)
    bool rotating;           // a rotation: from the rotation at the start to toRotation
    Quaternion fromRotation, toRotation;
    float time, delay, elapsed;
    EaseType easeType;
    bool orientToPath, begun, done;
    string onComplete;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// Moves to "position", or through the nodes of "path" (from where the object is), in "time" seconds.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3[] nodes = args.Contains("path") ? (Vector3[])((Vector3[])args["path"]).Clone() : new Vector3[] { (Vector3)args["position"] };
        iTween tween = Launch(target, args);
        tween.path = nodes;
        tween.orientToPath = args.Contains("orienttopath") && (bool)args["orienttopath"];
    }

    /// Turns to the world euler angles "rotation" in "time" seconds.
    public static void RotateTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args);
        tween.rotating = true;
        tween.toRotation = Quaternion.Euler((Vector3)args["rotation"]);
    }

    static iTween Launch(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        // iTween's default curve is easeOutExpo.
        tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        tween.onComplete = args["oncomplete"] as string;
        return tween;
    }

    void Update()
    {
        if (done) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun)
        {
            begun = true;
            fromRotation = transform.rotation;
            if (path != null)
            {
                Vector3[] withStart = new Vector3[path.Length + 1];
                withStart[0] = transform.position;
                path.CopyTo(withStart, 1);
                path = withStart;
            }
        }
        float t = time <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / time);
        if (t > 1 - 1e-4f) t = 1;
        float eased = Ease(easeType, t);
        if (rotating) transform.rotation = Quaternion.Slerp(fromRotation, toRotation, eased);
        else
        {
            Vector3 before = transform.position;
            transform.position = PointOnPath(path, eased);
            if (orientToPath && transform.position != before) transform.LookAt(transform.position + (transform.position - before));
        }
        if (t < 1) return;
        done = true;
        Destroy(this);
        if (onComplete != null) gameObject.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
    }

    /// The point a share t of the way along the nodes, measured by length.
    static Vector3 PointOnPath(Vector3[] nodes, float t)
    {
        float total = 0;
        for (int i = 1; i < nodes.Length; i++) total += Vector3.Distance(nodes[i - 1], nodes[i]);
        float left = t * total;
        for (int i = 1; i < nodes.Length; i++)
        {
            float length = Vector3.Distance(nodes[i - 1], nodes[i]);
            if (left <= length && length > 0) return nodes[i - 1] + (nodes[i] - nodes[i - 1]) * (left / length);
            left -= length;
        }
        // Past the end (eases that overshoot stay at the end).
        return t <= 0 ? nodes[0] : nodes[nodes.Length - 1];
    }

    /// Penner's curves: the share of the way covered at the share t of the time.
    internal static float Ease(EaseType type, float t)
    {
        if (t >= 1) return 1;
        switch (type)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
            case EaseType.easeOutExpo: return 1 - Mathf.Pow(2, -10 * t);
            default: return t;
        }
    }
}
