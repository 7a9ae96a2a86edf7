/*
 * Shows a Unity panel of Facebook friends, split into those who already have the game, for
 * starting a challenge, and those who don't, which the user searches to invite. Show reuses any
 * lists cached from an earlier fetch and starts a new fetch on a component added to this
 * GameObject. The fetch callbacks store sorted lists and call UpdateState, which toggles the
 * loading overlay and picks a list. Each list is rebuilt by clearing the rows and running the
 * ShowList coroutine, which stacks a header, one row per user and a spacer downward from yOffset.
 * Tapping a row leads to SelectedUser, which starts a challenge against that friend and hides the
 * panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class NewFacebookInvitePanel : NewPanelParent {
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened panel.
    /// </summary>
    public static NewFacebookInvitePanel instance;
    public GameObject PlayerPrefab;
    public GameObject TabPrefab;
    public UILabel playerLabel;
    
    public UITextureHelper playerPortrait;

    public UIDraggablePanel ScrollListPanel;

    public GuiMenuWaiting waitingPanel;

    public UIButton PlayButton;
    public UIButton InviteButton;
    public UILabel errorLabel;
    public UIInput searchInput;
    public GameObject searchGroup;
    public GameObject playGroup;
    
    public GameObject playObjectBg;

    string errorMessage = string.Empty;

    /// <summary>
    /// Loading state as last applied by UpdateState, which drives the loading overlay.
    /// </summary>
    bool loading;

    /// <summary>
    /// Counts rows added since the last ClearList and prefixes each row's name, so row 3 gets the
    /// prefix "00003 - ".
    /// </summary>
    int rowIndex;
    /// <summary>
    /// Rows instantiated under the scroll panel; ClearList destroys each one and starts a new list.
    /// </summary>
    List<GameObject> scrollListItems = new List<GameObject>();
    /// <summary>
    /// AddUser passes portraitsDrawn &lt; maxPortraits to InitData, so the 1st to 12th rows get
    /// true (counts 0 to 11) and the 13th onward get false.
    /// </summary>
    int maxPortraits = 12;
    /// <summary>
    /// Y offset for the next row, added to the prefab's own local y and lowered by each row's
    /// height: header at 450, first user at 450 - 229 = 221, second at 221 - 122 = 99.
    /// </summary>
    float yOffset = 450.0f;
    float initYOffset = 450.0f;

    float tabSpace = 80.0f;

    /// <summary>
    /// Results of the latest fetch; the display reads usersWithApp and usersWithoutApp, which the
    /// SetFriends methods point at these lists.
    /// </summary>
    List<FacebookUser> friendsWithApp = new List<FacebookUser>();
    List<FacebookUser> friendsWithoutApp = new List<FacebookUser>();

    List<FacebookUser> usersWithApp;
    List<FacebookUser> usersWithoutApp;

    /// <summary>
    /// None means no list has been chosen yet, and UpdateState picks one once loading ends.
    /// </summary>
    enum CurrentList {
        None,
        Play,
        Invite
    }

    CurrentList currentList;
    int portraitsDrawn = 0;
    GameObject spacer;

    /// <summary>
    /// When non-null, FilterFriends drops friends with these IDs from the with-app results.
    /// </summary>
    public List<ulong> IgnoredFacebookIds = null;

    private string currentErrorMessage;

    void Awake() {
        instance = this;
        searchGroup.SetActive(false);
    }

    void Start () {
        // Template object with a square BoxCollider of side tabSpace; ShowList adds a copy after
        // the last row, giving tabSpace of trailing room.
        spacer = new GameObject("ListSpacerPrefab");
        BoxCollider collider = spacer.AddComponent<BoxCollider>();
        collider.size = new Vector3(tabSpace,tabSpace,0.1f);
    }

    protected void OnEnable() {        
        searchGroup.SetActive(false);
    }

    // when show panel from have game panel
    public void Show(NewPanelParent fromPanel) {
        base.Show(fromPanel);

        startingGame = false;
        currentList = CurrentList.None;
        // Re-applies the lists cached from an earlier fetch, so the display has data before the
        // new fetch answers.
        SetFriendsWithApp(friendsWithApp);
        SetFriendsWithoutApp(friendsWithoutApp);

        // LoadUsers turns the overlay on and clears the list through RefreshView; OnPlayClicked
        // then selects the Play list and rebuilds it a frame later.
        LoadUsers();
        UpdatePlayerView();
        UpdateDisplayedList();

        // make opponent tab start highlighted, temporarily
        OnPlayClicked();
    }

    /// <summary>
    /// Blocks a second fetch while one is in flight; any of the three fetch callbacks clears it.
    /// </summary>
    bool loadingFriends;
    public void LoadUsers() {
        if (loadingFriends) {
            return;
        }
        
        currentErrorMessage = null;
        
        // Each accepted call adds a new fetch component to this GameObject and subscribes to its
        // three events.
        FacebookFetchFriendsService fetchService = gameObject.AddComponent<FacebookFetchFriendsService>();
        fetchService.FetchedFriendsWithApp += FetchedFriendsWithApp;
        fetchService.FetchedFriendsNoApp += FetchedFriendsNoApp;
        fetchService.FailedWithError += FetchFriendsFailedWithError;
        
        // Set before FetchFriends, so a callback fired during that call clears it rather than
        // being overwritten afterwards.
        loadingFriends = true;
        fetchService.FetchFriends();
        
        RefreshView();
    }

    public void OpenFacebookInviteMenu() {
        SocialManager.instance.DoFacebookInvite();
    }

    public void OpenAllUsers() {
    }

    /// <summary>
    /// Membership uses List.Contains, so it depends on how FacebookUser defines equality.
    /// </summary>
    bool UserHasApp(FacebookUser fbUser) {
        if (friendsWithApp != null) {
            return friendsWithApp.Contains(fbUser);
        }
        return false;
    }

    void RefreshView() {
        UpdateState(loadingFriends, currentErrorMessage);
    }

    /// <summary>
    /// Returns the same list instance when there is nothing to ignore, otherwise a new list.
    /// </summary>
    List<FacebookUser> FilterFriends(List<FacebookUser> friends) {
        if (IgnoredFacebookIds == null) {
            return friends;
        }
        List<FacebookUser> filteredFriends = new List<FacebookUser>();
        foreach (FacebookUser friend in friends) {
            if (!IgnoredFacebookIds.Contains(friend.FacebookId)) {
                filteredFriends.Add(friend);
            }
        }
        return filteredFriends;
    }

    private void FetchedFriendsWithApp(List<FacebookUser> withApp) {
        Debug.Log("NewFacebookInvitePanel - FetchedFriendsWithApp: "+withApp.Count);
        friendsWithApp = FilterFriends(withApp);
        // Orders by name with string.CompareTo, which compares by culture rather than ordinal.
        friendsWithApp.Sort((x, y) => {
            return x.FacebookName.CompareTo(y.FacebookName);
        });
        SetFriendsWithApp(friendsWithApp);
        
        // Either fetch callback clears the loading flag, so the first of the two to arrive ends
        // the loading state.
        loadingFriends = false;
        RefreshView();
    }
    
    private void FetchedFriendsNoApp(List<FacebookUser> withoutApp) {
        Debug.Log("NewFacebookInvitePanel - FetchedFriendsNoApp: "+withoutApp.Count);
        friendsWithoutApp = withoutApp;
        friendsWithoutApp.Sort((x, y) => {
            return x.FacebookName.CompareTo(y.FacebookName);
        });
        SetFriendsWithoutApp(friendsWithoutApp);
        
        loadingFriends = false;
        RefreshView();
    }
    
    private void FetchFriendsFailedWithError(string error) {
        // Kept so that RefreshView shows it on errorLabel.
        currentErrorMessage = error;
        loadingFriends = false;
        RefreshView();
        Debug.LogError("Failed to load friends: " + error);
    }

    public void SetFriendsWithApp(List<FacebookUser> friends) {
        usersWithApp = friends;
    }
    public void SetFriendsWithoutApp(List<FacebookUser> friends) {
        usersWithoutApp = friends;
    }

    /// <summary>
    /// Shows the error (empty when null) and switches the overlay. While loading it forces None and
    /// clears the list. Once loading ends it picks Play if any with-app friends exist, else Invite,
    /// but only when the list is None, so a tab the user already chose is kept.
    /// </summary>
    public void UpdateState(bool refreshingFriends, string errorMessage) {
        bool stateChanged = (refreshingFriends != loading);
        errorLabel.text = string.IsNullOrEmpty(errorMessage) ? string.Empty : errorMessage;
        loading = refreshingFriends;
        if (loading) {
            Debug.Log("NewFacebookInvitePanel - UpdateState() - still loading");
            NewLoadPanel.On("Loading...");
        } else {
            Debug.Log("NewFacebookInvitePanel - UpdateState() - still loading");    
            NewLoadPanel.Off();
        }

        if (loading) {
            currentList = CurrentList.None;
            UpdateDisplayedList();
        } else {
            if (currentList == CurrentList.None) {
                if (usersWithApp.Count > 0) {
                    currentList = CurrentList.Play;
                } else {
                    currentList = CurrentList.Invite;
                }
                UpdateDisplayedList();
            }
        }
    }
    
    /// <summary>
    /// Adds yOffset to the row's own local y, then lowers yOffset by the row height for the next
    /// row.
    /// </summary>
    void RepositionOnList(GameObject go, float height) {
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y + yOffset, go.transform.localPosition.z);
        yOffset -= height;
    }

    /// <summary>
    /// Play rebuilds the with-app list. Invite shows only the search box and leaves the list empty
    /// until a search runs.
    /// </summary>
    void UpdateDisplayedList() {
        ClearList();
        if (currentList == CurrentList.Play) {
            // Stopping by name halts a ShowList already running from an earlier string-based
            // start, so two builds don't add rows together.
            StopCoroutine("ShowList");
            StartCoroutine("ShowList", usersWithApp);
            searchGroup.SetActive(false);
            
        } else if (currentList == CurrentList.Invite) {
            
            searchGroup.SetActive(true);
            searchInput.selected = true;
        }
        
        // The button of the tab now showing is disabled, so only the other tab can be pressed.
        PlayButton.isEnabled = currentList == CurrentList.Invite;
        InviteButton.isEnabled = currentList == CurrentList.Play;
    }

    /// <summary>
    /// Matches a case-insensitive substring against friends without the app; "an" matches "Dan".
    /// With no matches ShowList still runs and adds only the spacer.
    /// </summary>
    void UpdateListWithSearch() {
        ClearList();

        string searchText = searchInput.text;
        if (searchText.Length < 2) {
            errorLabel.text = "Please enter at least 2 letters";
            return;
        }
        errorLabel.text = string.Empty;
        
        List<FacebookUser> searchResults = new List<FacebookUser>();
        
        foreach (FacebookUser user in usersWithoutApp) {
            if (user.FacebookName.ToLower().Contains(searchText.ToLower())) {
                searchResults.Add(user);
            }
        }

        if (searchResults.Count <= 0) {
            errorLabel.text = "No friends without game found for '" + searchText + "'";
        }

        StopCoroutine("ShowList");
        StartCoroutine("ShowList", searchResults);
    }
    
    /// <summary>
    /// The header title follows currentList. Rows swap background depths on every second user to
    /// alternate stripes. The first 21 rows are added in one frame, and each later row waits a
    /// frame. The spacer and the scroll reset come after all rows.
    /// </summary>
    IEnumerator ShowList(List<FacebookUser> users) {
        Debug.Log("SHOW LIST 1, number of users: "+users.Count);
        if (users == null) {
            yield break;
        }
        Debug.Log("SHOW LIST 2");
        int i = 0;
        portraitsDrawn = 0;
        GameObject tab = null;
        if (users.Count > 0) {
            Debug.Log("SHOW LIST 3");
            if (currentList == CurrentList.Play) {
                tab = AddTab(Strings.CHOOSE_FRIEND);
            } else {
                tab = AddTab(Strings.INVITE_FRIEND);
            }
            foreach (FacebookUser user in users) {
                Debug.Log("SHOW LIST " + user.FacebookName);
                GUIUserDescription gd = AddUser(user, tab);
                portraitsDrawn++;
                
                i++;
                if (i % 2 == 0 && gd != null) {
                    int tempdepth = gd.backgroundDark.depth;        //temp depth
                    gd.backgroundDark.depth = gd.backgroundLight.depth; //dark = light
                    gd.backgroundLight.depth = tempdepth;            //light = temp
                }

                if (i > 20) {
                    yield return null;
                }
            }
        }

        AddItem(spacer, tabSpace);
        ScrollListPanel.ResetPosition();
    }
    
    /// <summary>
    /// Header rows take 229 units of height.
    /// </summary>
    GameObject AddTab(string title) {
        GameObject go = AddItem(TabPrefab, 229);
        GUISectionHeader guiTab = go.GetComponent<GUISectionHeader>();
        guiTab.SetTitle(title);
        
        float labelSize = guiTab.Label.relativeSize.x * guiTab.Label.transform.localScale.x;
        
        return go;
    }
    
    /// <summary>
    /// Returns null when no row prefab is set. Each user row is 122 tall and stretches the header's
    /// tab sprite by 122 vertically so the header background spans its rows.
    /// </summary>
    public GUIUserDescription AddUser(FacebookUser user, GameObject tab) {
        if (!PlayerPrefab) {
            return null;
        }
        GameObject go = AddItem(PlayerPrefab, 122);
        GUISectionHeader guiTab = tab.GetComponent<GUISectionHeader>();
        if(guiTab!=null)
            guiTab.tabSprite.localScale += new Vector3(0f, 122f, 0f);
        GUIUserDescription gd = go.GetComponent<GUIUserDescription>();
        
        if (gd) {
            gd.InitData(user, (portraitsDrawn < maxPortraits));
        }

        return gd;
    }
    
    GameObject AddItem (GameObject prefab, float height) {        
        // NGUITools.AddChild instantiates the prefab as a child of the scroll panel.
        GameObject go = NGUITools.AddChild(ScrollListPanel.gameObject, prefab);
        
        RepositionOnList(go, height);
        
        go.name = string.Format("{0:00000} - {1}", rowIndex, go.name);
        rowIndex++;
        scrollListItems.Add(go);

        return go;
    }
    
    /// <summary>
    /// Resets the row counter and y offset before destroying rows, so the next AddItem starts again
    /// at the top.
    /// </summary>
    void ClearList() {
        
        rowIndex = 0;
        yOffset = initYOffset;
        ScrollListPanel.ResetPosition();
        Debug.Log("Clearing list");
        foreach (GameObject go in scrollListItems) {
            Destroy(go);
        }      
        scrollListItems = new List<GameObject>();
    }

    void UpdatePlayerView() {
    }

    /// <summary>
    /// Unity destroys objects at the end of the frame, so waiting one frame lets the old rows go
    /// before new ones are built.
    /// </summary>
    IEnumerator SwitchedList() {
        ClearList();
        yield return null;
        UpdateDisplayedList();
    }

    public void OnPlayerClicked(GameObject buttonClicked) {
        GUIUserDescription gd = buttonClicked.GetComponent<GUIUserDescription>();
        // Ignores rows that have no description component or no user.
        if (gd && gd.fbUser != null) {
            SelectedUser(gd.fbUser);
        }
    }

    bool startingGame = false;
    
    public void SelectedUser(FacebookUser fbUser) {
        
        StatsTracking.logEvent("facebookFriendGameStarted");
        // Builds the opponent from the friend's name and Facebook ID alone.
        BSUser opponent = BSUser.PartialUser(null, fbUser.FacebookName, null, (ulong?)fbUser.FacebookId);


        // Game state is reset for this opponent before the challenge coroutine starts; the
        // coroutine runs on this panel.
        GameState.ResetForInvite(opponent);
        StartCoroutine(NewAsyncGameMenu.instance.StartChallenge(false));
        Hide();
    }
    
    public void OnBackClicked() {
        Hide();
        NewAsyncGameMenu.instance.Show();
    }

    public void OnPlayClicked() {
        // Moves the tab group to a fixed y and shows its background; SwitchedList then rebuilds
        // the list a frame later.
        playGroup.transform.localPosition = new Vector3(playGroup.transform.localPosition.x, -71.55188f, playGroup.transform.localPosition.z);
        playObjectBg.SetActive(true);
        currentList = CurrentList.Play;
        StartCoroutine(SwitchedList());
    }
    
    public void OnInviteClicked() {
        playGroup.transform.localPosition = new Vector3(playGroup.transform.localPosition.x, -227.0071f, playGroup.transform.localPosition.z);
        playObjectBg.SetActive(false);
        currentList = CurrentList.Invite;
        StartCoroutine(SwitchedList());
    }

    /// <summary>
    /// The search button always switches to Invite before filtering.
    /// </summary>
    public void FacebookSearchClicked() {
        currentList = CurrentList.Invite;
        UpdateListWithSearch();
    }

}
