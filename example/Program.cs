using System;
using UnityEngine;

/// <summary>
/// The start: builds the player rig and plays it from standard input. Each line names what is held
/// (an axis as Name=value, a button such as Jump, a key such as G or LeftShift, Mouse0 or Mouse1)
/// and, last, for how many frames (1 when left out); after each line the head's, the moth's and the
/// camera's positions are printed.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.Reset();
        PlayerRig rig = PlayerRig.Build();
        Engine.Step();
        Print(rig);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            int frames = 1;
            int count = words.Length;
            if (int.TryParse(words[count - 1], out frames)) count--;
            else frames = 1;

            for (int i = 0; i < count; i++) Hold(words[i], true);
            for (int f = 0; f < frames; f++) Engine.Step();
            for (int i = 0; i < count; i++) Hold(words[i], false);
            Print(rig);
        }
    }

    static void Hold(string word, bool down)
    {
        KeyCode key;
        int eq = word.IndexOf('=');
        if (eq > 0) Input.SetAxis(word.Substring(0, eq), down ? float.Parse(word.Substring(eq + 1), System.Globalization.CultureInfo.InvariantCulture) : 0f);
        else if (word == "Mouse0" || word == "Mouse1") Input.SetMouseButton(word[5] - '0', down);
        else if (Enum.TryParse(word, out key)) Input.SetKey(key, down);
        else Input.SetButton(word, down);
    }

    static void Print(PlayerRig rig)
    {
        Console.WriteLine("t={0:F2} head {1} moth {2} camera {3} attached {4}", Time.time,
            P(rig.head.transform.position), P(rig.moth.transform.position), P(rig.camera.transform.position),
            rig.headController.IsAttached);
    }

    static string P(Vector3 v)
    {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z);
    }
}
