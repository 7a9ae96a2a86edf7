using UnityEngine;
public class GUISectionHeader : MonoBehaviour
{
	public UILabel		Label;			//Generally used when mass instantiating these buttons
	public Transform	tabSprite;
	public Transform	labelBGSprite;
	
	public float 		margins = 20;		//Label starting from the bottom-right edge of the label ribbon
	public bool			autoResizeLabelBG = true;
	
	public void SetTitle(string title) {
		
		Label.text = title;		
	}
}
