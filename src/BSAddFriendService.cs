/// <summary>
/// Sends a friend request for a player. AddFriend turns on the secret flag, builds a body with the
/// player's uuid and the friend's uuid, and posts it to that player's friends path, escaping the
/// uuid inside the path. The OnData and OnFailed overrides then fire the public success or failure
/// delegate. Both delegates start as empty lambdas, so they can be invoked even when nobody has
/// subscribed.
/// </summary>
public class BSAddFriendService : BSPostService
{
		public AddFriendSuccess OnAddFriendSuccess = new AddFriendSuccess(() => {});
		public AddFriendFailure OnAddFriendFailure = new AddFriendFailure((error) => {});
        public delegate void AddFriendSuccess();

        public delegate void AddFriendFailure(BSError error);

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

        public void AddFriend(BSArenaUserInfo info,string friendUuid)
        {
                this.UsingSecret = true;
                var data = new System.Collections.Generic.Dictionary<string, object>{
                        {"uuid", info.Uuid},
                        {"FriendUuid", friendUuid}
                };

                string apiPath = "/user/" + EscapeURIPathComponent(info.Uuid) + "/friends";

                ExecuteServiceCall(apiPath, data);
        }

    protected override void OnData(byte[] data)
    {        
        this.OnAddFriendSuccess.Invoke();
        base.OnData(data);
    }

    protected override void OnFailed(BSError error)
    {
        this.OnAddFriendFailure.Invoke(error);
    }
}
