using UnityEngine;
public class FBUserButton : MonoBehaviour {
	
		public string userName;						//Store the name here
		public FacebookUser fbUser;				//Store the FBUser here
		
		public UILabel userLabel;					//Generally used when mass instantiating these buttons
		public UITextureHelper portraitTexture;		//Portrait -- Optional

		public void InitData(FacebookUser newUser, bool includePicture)
		{
			fbUser = newUser;
			userName = newUser.FacebookName;
			
			if(userLabel)
			{
				if(userName != null && userName.Length > 12)
					userLabel.text = userName.Substring(0,12);
				else
					userLabel.text = userName;
			}
		
			if(portraitTexture && includePicture)
			{
				string requestPicURL = newUser.FacebookProfilePicURL;
				
		    	portraitTexture.LoadImageFromWeb(requestPicURL);
			}
		}
		
		private void OnClick()
		{
			FacebookOpponentsPanel.instance.UserClicked(fbUser);
		}
}
