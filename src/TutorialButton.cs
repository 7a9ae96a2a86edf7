using UnityEngine;

public class TutorialButton : MonoBehaviour
{
	public int tutorialButtonID;
	public Transform buttonTransform;   // is public until Input gets reworked for tutorial
	public Transform parentTransform;
	public Transform arrowPosition;
	public Vector3 home;
	
	// Method - returns button to its home on the screen and parents it to its original parent.
	public void ReturnButton()
	{
		Debug.LogError("Return button with id " + tutorialButtonID);
		buttonTransform.parent = parentTransform;
		buttonTransform.position = home;
		TutorialPanel.Instance.MessageClosed -= ReturnButton;
	}// END return button method
	
	// Method - assigns a button to the button transform
	public void SetButton(GameObject buttonObj)
	{
		buttonTransform = buttonObj.transform;
		home = buttonObj.transform.position;
	}// END set button method
	
	void Start()
	{
        if( buttonTransform != null )
		  home = buttonTransform.position;
	}
	
	void Update () 
	{
	
	}
}
