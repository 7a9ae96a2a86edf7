/*
 * The abstract pause UI that PauseHandler drives: pause and countdown display, pause-button
 * visibility, and whether pausing is allowed.
 */
using UnityEngine;

public abstract class PauseMenuView : UIPanelHelper
{
	public abstract bool CanPause();
	public abstract void SetHandler(PauseHandler handler);
	public abstract void ShowCountDownText(string newText);
	public abstract void ShowPause();
	public abstract void ShowPauseButton(bool show);
	public abstract void HidePause();
}
