/*
 * Positions a UI panel on or off screen and plays interface sounds scaled by the SoundManager's
 * GUI volume. Start caches the SoundManager and, when startOffScreen is set, parks the panel at an
 * off-screen position with its children hidden. The Dismiss*Immediate methods snap the panel back
 * off screen.
 */
using UnityEngine;

// Util is a little misleading, this class will manipulate a panel on the screen 
// for getting it off to the side and triggering sounds.
//
// Also, use this with NGUIClassManager prefab to get references to the popups.
public class PanelTransitionUtil : MonoBehaviour {
    // special constants for pulling this out of the screen
    public Vector3 offScreenPositionLeftUp;
    public Vector3 offScreenPositionRightDown;
    public bool startOffScreen = true;
    
    // The local position that the panel will sit on the side when inactive.
    public Vector3 onScreenPosition;

    // Sound effect to play when we want to move in to the scene.
    public AudioClip moveInSound;
    
    // Sound effect to play when we know the panel has arrived at its final position.
    public AudioClip arrivedInSound;

    // Sound effect played when moving out.
    public AudioClip moveOutSound;

    // This is the time that we will take to bring the element onto the screen.
    public float transitionTime = 0;
    
    // This is the time that we will wait before starting.
    public float transitionDelayTime = 0;

    public delegate void AfterBringInDelegate();
    
    /// <summary>
    /// Callers set this to run their own code right after the arrival sound.
    /// </summary>
    public AfterBringInDelegate onBroughtIn;
    
	/// <summary>
	/// Per-clip multipliers on the GUI volume: a GUI volume of 0.5 plays move sounds at 0.495 and
	/// the arrival sound at 0.4.
	/// </summary>
	float moveVol = 0.99f;
	float arriveVol = 0.8f;
	
	SoundManager soundManager = null;
	
	void Start () 
    {
		soundManager = SoundManager.GetInstance;
		
		//Moving away temporarily to the side, to make room for the loading panel.
		if (startOffScreen)
        {
            // A zero LeftUp vector counts as unset, so the panel falls back to RightDown.
            if (offScreenPositionLeftUp != Vector3.zero)
            {
			    gameObject.transform.localPosition = offScreenPositionLeftUp;
            }
            else
            {
                gameObject.transform.localPosition = offScreenPositionRightDown;
            }
		    // Deactivates the whole hierarchy, then re-activates only this root, so the children
		    // stay hidden while this component stays active.
		    gameObject.SetActiveRecursively( false );
            gameObject.active = true;
		}
	}
    
    public void DismissLeftUpImmediate()
    {
      // Sets the local position directly, with no sound and no delay.
      gameObject.transform.localPosition = offScreenPositionLeftUp;
    }
    
    public void DismissLeftUp()
    {
    }
    
    public void DismissRightDownImmediate()
    {
        gameObject.transform.localPosition = offScreenPositionRightDown;
    }
    
    public void DismissRightDown()
    {
    }

    public void BringIn()
    {
        if (gameObject.transform.position != onScreenPosition)
        {
        }
    }

    //Called after we've brought a panel in.
    private void PlayArrivedSound()
    {
        // Each sound method skips silently when either the manager or the clip is missing.
        if (soundManager != null && arrivedInSound != null)
        {
            soundManager.PlaySoundNoSource(arrivedInSound,
                soundManager.GetGuiSoundVol() * arriveVol, SoundManager.SoundType.GUISounds);
        }
        
        // The arrival callback runs even when no sound played.
        if (onBroughtIn != null)
        {
            onBroughtIn();
        }
    }
    

    
    private void PlayMoveInSound()
    {
        if (soundManager != null && moveInSound != null)
        {
            soundManager.PlaySoundNoSource(moveInSound,
                soundManager.GetGuiSoundVol() * moveVol, SoundManager.SoundType.GUISounds);
        }
    }
    
    private void PlayMoveOutSound()
    {
        if (soundManager != null && moveOutSound != null)
        {
            soundManager.PlaySoundNoSource(moveOutSound,
                soundManager.GetGuiSoundVol() * moveVol, SoundManager.SoundType.GUISounds);
        }
    }
}
