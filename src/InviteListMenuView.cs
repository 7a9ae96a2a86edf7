/*
 * Contract for the invite panel: it receives its handler and a loading flag.
 */
using UnityEngine;

public abstract class InviteListMenuView : UIPanelHelper
{
    public abstract void SetHandler(InviteListMenuHandler handler);
    public abstract void UpdateState(bool loading);
}
