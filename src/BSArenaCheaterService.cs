/*
 * Posts the arena's list of flagged players to one fixed path. The server's reply goes to a
 * success delegate as UTF-8 text, and failures go to a failure delegate. Both delegates start as
 * empty lambdas, so they can fire with no subscriber.
 */
using UnityEngine;


public class BSArenaCheaterService : BSPostService
{
    public UpdateUserArenaDataSuccess OnUpdateUserArenaDataSuccess = new UpdateUserArenaDataSuccess((a) => { });
    public UpdateUserArenaDataFailure OnUpdateUserArenaDataFailure = new UpdateUserArenaDataFailure((a) => { });
    public delegate void UpdateUserArenaDataSuccess(string jsonData);

    public delegate void UpdateUserArenaDataFailure(BSError error);

    protected override void Configure()
    {
        addSecret = false;
        reauthenticateOnSecretError = true;
        expectingJSON = true;
    }

    bool UsingSecret
    {
        set { addSecret = value; }
    }

    public void UpdateArenaData(System.Collections.Generic.List<string> updateInfo = null)
    {
        this.UsingSecret = true;
        var data = new System.Collections.Generic.Dictionary<string, object>{
                {"Data", "nuttin"},
        };

        // Without a list, the body holds only the fixed "Data" entry. A list is sent as a string
        // array, so a list of two ids becomes a two-element array under "List".
        if(updateInfo != null) { data.Add("List", updateInfo.ToArray()); } 

        string apiPath = "/arenacheaters" ;

        ExecuteServiceCall(apiPath, data);
    }

    protected override void OnData(byte[] data)
    {
        Debug.LogError("[BSArenaCheaterService] - on data, bytes: " + data.Length);
        // The success callback gets the decoded reply text before base.OnData runs.
        string textData = System.Text.Encoding.UTF8.GetString(data);
        this.OnUpdateUserArenaDataSuccess.Invoke(textData);
        base.OnData(data);
    }

    protected override void OnFailed(BSError error)
    {
        this.OnUpdateUserArenaDataFailure.Invoke(error);
    }
}
