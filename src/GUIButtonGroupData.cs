/*
 * Sets the optional play button label's text, and does nothing when no label is assigned.
 */
using UnityEngine;

public class GUIButtonGroupData : MonoBehaviour 
{
	//Optional fields
	public UILabel playButtonLabel;
	
	
	//Settings
	public void SetPlayButtonText(string newText)
	{	
		if(playButtonLabel)
		{
			playButtonLabel.text = newText;
		}	
	}

}
