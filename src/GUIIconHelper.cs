/*
 * Sets the sprite of an icon and shows or hides it together with its optional frame; the PowerUps
 * overload maps each power-up to a sprite name.
 */
using UnityEngine;

public class GUIIconHelper : MonoBehaviour {
	public UISprite icon;
	public UISlicedSprite frame;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnEnable () {
	}
	
	public void SetIcon(string iconName)
	{
		if(icon)
			icon.spriteName = iconName;
	}
	
	public void SetIcon(PowerUps powerupType)
	{
		if(icon)
		{
			icon.enabled = true;

			if(frame)
				frame.enabled = true;

			// Icon and frame were enabled above, so only None hides them again; a value with no
			// case keeps the previous sprite name.
			switch(powerupType)
			{
			case PowerUps.None: 	
				if(frame)
					frame.enabled = false;
				icon.enabled = false;
				icon.spriteName = "gui_icon_pu_none";
				break;
			case PowerUps.TimeFreeze:	
				icon.spriteName = "pu_frozenHourglass";
				break;
			case PowerUps.ComboBonus:	
				icon.spriteName = "pu_comboExtension";
				break;
			case PowerUps.ComboStart:	
				icon.spriteName = "pu_comboHeadstart";
				break;
			case PowerUps.FreeWord:	
				icon.spriteName = "pu_freewords";
				break;
			case PowerUps.Hint:			
				icon.spriteName = "pu_hintIcon";
				break;
			}
		}
	}
}
