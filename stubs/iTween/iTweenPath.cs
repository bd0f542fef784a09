// Working replacement of iTween's path component (not iTween): named nodes to follow.
// An enabled path is registered under its name, so that iTweenPath.GetPath(name) returns its nodes.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    static readonly List<iTweenPath> paths = new List<iTweenPath>();

    void OnEnable() { paths.Add(this); }
    void OnDisable() { paths.Remove(this); }

    /// The nodes of the enabled path of that name; none → null, with an error as iTween logs.
    public static Vector3[] GetPath(string requestedName)
    {
        foreach (iTweenPath p in paths)
            if (p && p.pathName == requestedName) return p.nodes.ToArray();
        Debug.LogError("No path with that name (" + requestedName + ") exists!");
        return null;
    }
}
