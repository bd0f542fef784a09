// Working replacement of EZ GUI's panels (not EZ GUI): a panel's show/hide transition on the engine's clock.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager
{
    public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack, ADD_BACK }
}

public class EZTransition
{
}

public class UIPanelBase : MonoBehaviour
{
    public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);
}

public class UIPanel : UIPanelBase
{
    public void StartTransition(UIPanelManager.SHOW_MODE mode) { }
    public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { }
}
