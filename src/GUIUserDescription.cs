using UnityEngine;

public class GUIUserDescription : MonoBehaviour {

		public string userName;						//Store the name here
		public BSUser user;							//Store the user
		public FacebookUser fbUser;				//Store the FBUser here
		
		public UILabel userLabel;					//Optional field, gets set in the Init function below
		public UITextureHelper portraitTexture;		//Portrait -- Optional field, gets set in the Init function below
		public UISlicedSprite backgroundDark;		//Optional field, highlights the background of this when it's a player
		public UISlicedSprite backgroundLight;		//Optional field, highlights the background of this when it's a player

		// Use this for initialization
		void Start () {
	
		}
		
		// Update is called once per frame
		void Update () {
	
		}
		
		public void InitData(string newUserName, BSUser newUser, bool includePicture = false)
		{
			user = newUser;
			fbUser = null;
			userName = newUserName;
			
			if(userLabel)
				userLabel.text = userName;
			
			if(portraitTexture)
	   	 	{
				if(includePicture && newUser.UserId.HasValue) {
					// if we have a user ID, load facebook pic
		        	string requestPicURL = string.Format("https://graph.facebook.com/{0}/picture?type=large", newUser.UserId.Value);
		    		portraitTexture.LoadImageFromWeb(requestPicURL);
				}
				else
				{
					Debug.Log("Not showing fb portrait, includePicture = " + includePicture + ", userId has value: " + newUser.UserId.HasValue);
					portraitTexture.LoadImageFromResources("gui_sprite_defaultportrait");
				}
	    	}
		}
		
		public void InitData (FacebookUser newUser, bool includePicture)
		{
			user = null;
			fbUser = newUser;
			userName = newUser.FacebookName;
			
			if(userLabel)
			{
				if(userName != null && userName.Length > 22)
					userLabel.text = userName.Substring(0,22);
				else
					userLabel.text = userName;
			}
		
			if (portraitTexture != null && includePicture)
			{
		    	portraitTexture.LoadImageFromWeb(newUser.FacebookProfilePicURL);
			}
			else {
				Debug.Log("Not showing fb portrait, portraitTexture : " + (portraitTexture == null) + ", includePicture: " + includePicture);
			}
		}		
}
