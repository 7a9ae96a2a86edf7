/*
 * Downloads a game's stored data from the game's own Url and hands the unpacked bytes to the
 * success delegate.
 */
using System.Text;
using MiniJSON;
using UnityEngine;

public class BSGetGameDataService : BSGetService {
	public BSGetGameDataService() {
	}
	
	public delegate void GetGameDataSuccess(byte[] data);

	public GetGameDataSuccess OnGetGameDataSuccess = 
		(byte[] data) => { };

	public delegate void GetGameDataFailure(BSError error);

	public GetGameDataFailure OnGetGameDataFailure = 
		(BSError error) => { };
	
	protected override void Configure() {
		addSecret = true;
		reauthenticateOnSecretError = true;
	}
	
	public void GetGameData(BSGame game) {
		HTTP.Request request = new HTTP.Request("GET", game.Url);

		Debug.Log(game.Url);
		
		SetDefaultHeaders(request, false, false);
		Execute(request);
	}
	
	protected override void OnData(byte[] data) {
		string packedDataString = Encoding.UTF8.GetString (data);
		
		byte[] unpackedData = BSUtil.UnpackData(packedDataString);
		
		OnGetGameDataSuccess(unpackedData);
		base.OnData(data);
	}
	
	protected override void OnFailed(BSError error) {
		OnGetGameDataFailure(error);
	}
}
