/*
 * Fills the profile HUD labels, avatar and level bar from stored preferences and the level
 * manager; Start calls SetupProfileHUD, and the static Instance lets other scripts call it again.
 */
using UnityEngine;

public class ProfileHUDPanel : MonoBehaviour
{
    public static ProfileHUDPanel Instance;

    public UILabel playerName;
    public UILabel playerLevel;
    public UILabel playerExp;
    public UITexture playerAvatar;
    public UISlider levelSlider;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SetupProfileHUD();
    }

    public void SetupProfileHUD()
    {
        playerName.text = KeychainPrefs.GetString(SinglePlayerConstants.CURRENT_PLAYER_NAME, GameConstants.defaultPlayerName);
        playerLevel.text = "LEVEL " + PlayerLevelManager.Instance.GetCurrentLevel();

        string playerAvatarTextureName = GameConstants.avatarTextureStoragePath + KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar);
        playerAvatar.mainTexture = (Texture2D)Resources.Load(playerAvatarTextureName);

        // At the level cap the bar shows full; otherwise it is XP over the XP required, cast to
        // float so the ratio stays fractional, e.g. 150 of 600 gives 0.25.
        if (PlayerLevelManager.Instance.GetCurrentLevel() == GameConstants.levelCap)
        {
            levelSlider.sliderValue = 1.0f;
        }
        else
        {
            levelSlider.sliderValue = (float)PlayerLevelManager.Instance.GetCurrentXP() / (float)PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
        }
    }
}
