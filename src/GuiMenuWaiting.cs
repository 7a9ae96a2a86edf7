using UnityEngine;

public class GuiMenuWaiting : UIPanelHelper {
	public UILabel titleLabel;
	public UILabel bodyLabel;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	protected override void  OnEnable(){
	    base.OnEnable();
	}

	public void Show(string title, string message){
		if (titleLabel){
			titleLabel.text = title;
		}
		
		if (bodyLabel){
			bodyLabel.text = message;
		}
		
		Show();
	}

	public void OnCloseClicked(){
		Debug.Log ("closing window");
		Hide();
	}
}
