// Working replacement of EZ GUI's panels (not EZ GUI): a panel's show/hide transition on the engine's clock.
// A shown panel's object is active. Showing activates it at the start of the transition; hiding
// deactivates it at the end. When a transition ends, the temporary delegates are called once.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager
{
    public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack, ADD_BACK }
}

/// The transition that has just run, as handed to the completion delegates.
public class EZTransition
{
    public readonly UIPanelManager.SHOW_MODE mode;
    public EZTransition(UIPanelManager.SHOW_MODE mode) { this.mode = mode; }
}

public class UIPanelBase : MonoBehaviour
{
    public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);
}

public class UIPanel : UIPanelBase
{
    /// How long a transition takes, in seconds (the panel's transition elements set it in EZ GUI).
    public float transitionDuration = 0.5f;

    EZTransition running;
    float left;
    readonly List<TransitionCompleteDelegate> tempDelegates = new List<TransitionCompleteDelegate>();

    public void StartTransition(UIPanelManager.SHOW_MODE mode)
    {
        running = new EZTransition(mode);
        left = transitionDuration;
        if (Shows(mode)) gameObject.SetActive(true);
    }

    /// Called once when the next transition ends, then dropped.
    public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { tempDelegates.Add(del); }

    static bool Shows(UIPanelManager.SHOW_MODE mode)
    {
        return mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.ADD_BACK;
    }

    void Update()
    {
        if (running == null) return;
        left -= Time.deltaTime;
        if (left > 1e-4f) return;
        EZTransition done = running;
        running = null;
        if (!Shows(done.mode)) gameObject.SetActive(false);
        TransitionCompleteDelegate[] calls = tempDelegates.ToArray();
        tempDelegates.Clear();
        foreach (TransitionCompleteDelegate d in calls) d(this, done);
    }
}
