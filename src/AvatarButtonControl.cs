/*
 * Drives one avatar or castle selection button. SetAvatar fills in its id, texture and avatar
 * data, and the type field picks which selection panel singleton receives its clicks. A locked
 * button only opens a dialog that explains how to unlock it, chosen by the avatar's unlockType. An
 * unlocked button forwards its buttonID to the chosen panel by message.
 */
using UnityEngine;

public class AvatarButtonControl : MonoBehaviour 
{
    public int buttonID;
    public UITexture avatarUITex;
    public GameObject hitTarget;
    public UISprite lockedLayer;
    public GameObject selectedTexture;
    
    public Avatar avatar;
    public AvatarType type;
    
    public GameObject newObject;
    
    /// <summary>
    /// Defaults to true, so a button that is never unlocked only ever shows dialogs and never
    /// forwards its id.
    /// </summary>
    public bool locked = true;

    public void SetAvatar(int btnId, Texture2D avatarTexture, Avatar avatarObject)
    {
        buttonID = btnId;
        avatarUITex.mainTexture = avatarTexture;

        // MakePixelPerfect sizes the widget from the texture it currently holds, so it must run
        // after the new texture is assigned.
        avatarUITex.MakePixelPerfect();
        
        avatar = avatarObject;
    }
    
    private void Awake()
    {
        // Resolves the target from the type set in the inspector. A type other than Castle or
        // Avatar leaves hitTarget unchanged.
        RefreshHitTarget();
    }
    
    public void RefreshHitTarget()
    {
        if(type == AvatarType.Castle)
        {
            hitTarget = UserCastleSelectionPanel.Instance.gameObject;
        }
        else if(type == AvatarType.Avatar)
        {
            hitTarget = UserAvatarSelectionPanel.Instance.gameObject;
        }
    }
    
    public void RefreshHitTarget(AvatarType newType)
    {
        // The new type is stored first so the branches below resolve against it, not against the
        // old value.
        type = newType;
        
        if(type == AvatarType.Castle)
        {
            hitTarget = UserCastleSelectionPanel.Instance.gameObject;
        }
        else if(type == AvatarType.Avatar)
        {
            hitTarget = UserAvatarSelectionPanel.Instance.gameObject;
        }
    }

    public void AvatarButtonHit()
    {
        // The locked path reads fields of avatar, so avatar must be assigned before a locked
        // button is pressed.
        if(locked)
        {
            //show locked popup here
            if(avatar.unlockType == UnlockType.DefeatedEnemy)
            {
                NewGenericDialog.instance.ShowOk("AVATAR LOCKED!", "COMPLETE ALL 6 STARS FROM " + avatar.GetActualOpponentName() + " TO UNLOCK!", "OK", null);
            }
            else if(avatar.unlockType == UnlockType.Level)
            {
                NewGenericDialog.instance.ShowOk("AVATAR LOCKED!", "REACH LEVEL " + avatar.unlockLevel + " TO UNLOCK!", "OK", null);
            }
            else if(avatar.unlockType == UnlockType.Achievement)
            {
                NewGenericDialog.instance.ShowOk("AVATAR LOCKED!", "COMPLETE THE '" + avatar.tempAchievement + "' ACHIEVEMENT TO UNLOCK!", "OK", null);
            }
            else if(avatar.unlockType == UnlockType.Island)
            {
                // Island unlocks look up the island name by the avatar's enemyindex; isBoss then
                // picks between the all-stars text and the defeat-the-boss text.
                string islandName = NewLevelSelectPanel.instance.GetIslandName(avatar.enemyindex);
                if(avatar.isBoss)
                {
                    NewGenericDialog.instance.ShowOk("CASTLE LOCKED!", "GET ALL 30 STARS AT " + islandName + " TO UNLOCK THIS CASTLE!", "OK", null);
                }
                else
                {
                    NewGenericDialog.instance.ShowOk("CASTLE LOCKED!", "DEFEAT THE BOSS OF " + islandName + " TO UNLOCK THIS CASTLE!", "OK", null);
                }
            }
            else if(avatar.unlockType == UnlockType.Always)
            {
                NewGenericDialog.instance.ShowOk("AVATAR LOCKED!", "THIS REALLY SHOULD BE AVAILABLE PLEASE CONTACT BRINEREX AND TELL US WE MESSED UP THE STARTERS!", "OK", null);    
            }
            else
            {//something went really wrong and we dont know why this is locked - should never get here
                NewGenericDialog.instance.ShowOk("AVATAR LOCKED!", "SOMETHING WENT SERIOUSLY WRONG AND ITS TOTALLY NOT MY FAULT", "OK", null);  
            }
        }
        else
        {
            // SendMessage calls an AvatarButtonHit method on components of the panel's GameObject
            // and passes this button's id.
            hitTarget.SendMessage("AvatarButtonHit", buttonID);
        }
    }
}
