/*
 * When SelectWorld runs and a target is set, this world-select button sends that target
 * WorldButtonHit with its world number, or ShowLockedExplanation if isLocked is set. The Set
 * methods switch the lock on or off and tint the island texture to match.
 */
using UnityEngine;

public class WorldSelectButton : MonoBehaviour 
{
	public GameObject target;
	public int world;
	public UITexture islandTex;
	public TweenScale islandScaleTween;
	public CounterObject starCounter;
    public bool isLocked = true;
	
	private void SelectWorld()
	{
		Debug.Log("World Selected: " + world);
		
		if(target != null)
		{
			SendTargetMessage();
		}
	}
	
	private void SendTargetMessage()
	{
        if (!isLocked)
        {
            target.SendMessage("WorldButtonHit", world, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage("ShowLockedExplanation", SendMessageOptions.DontRequireReceiver);
        }
	}

    /// <summary>
    /// Unlocks the same way as SetBeaten but uses the highlight tint instead of white.
    /// </summary>
    public void SetNext()
    {
        isLocked = false;
        islandTex.color = GameConstants.nextColor;
    }

    public void SetBeaten()
    {
        isLocked = false;
        islandTex.color = Color.white;
    }

    public void SetLocked()
    {
        isLocked = true;
        islandTex.color = GameConstants.lockColor;
    }
}
