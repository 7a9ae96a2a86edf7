/*
 * Shows the pre-match versus screen and plays its timed intro. PreGameSequence, run as a
 * coroutine, opens the panel, resets the VS tween and flame particle, picks the opponent's avatar
 * frame and fills both player displays from KeychainPrefs. It then reveals the user, fires the
 * tween, flame and sounds, reveals the opponent and hides the panel so players can tap away.
 */
using UnityEngine;
using System.Collections;

public class VSScreenPanel : NewPanelParent
{
    public static VSScreenPanel Instance;

    public PreGamePlayerDisplay userDisplay;
    public PreGamePlayerDisplay opponentDisplay;
    public UITexture background;

    public UILabel matchTypeLabel;

    public UISlicedSprite opponentAvatarBG;
	public Transform titleFrame;
	public TweenScale vsTween;
	public GameObject particle;

    void Awake()
    {
        Instance = this;
    }

    private bool skipping = false;

    public void Show(bool lvlSelectShowing = true)
    {
        skipping = false;
        PersistentParticlePanel.instance.Hide();
        BackButtonManager.Instance.OnBackButtonPressed(null);

        // base.Show receives the negation of lvlSelectShowing.
        base.Show(!lvlSelectShowing);
    }

    public void Hide()
    {
        base.Hide();

    }

    public void SetupVSScreen()
    {
        GameType type = GameMain.instance.CurrentGameType();

        // MUSIC
        SoundManager.GetInstance.StopMusic();
        SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/vs_drum", SoundManager.SoundType.GUISounds);

        // Opponent AVATAR BG
        int difficulty = KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_DIFFICULTY);
        // Difficulty 0 or below gives the blue frame, 1 the silver frame and 2 or more the gold
        // frame.
        if (difficulty < 1)
        {
            opponentAvatarBG.spriteName = "avatar_FrameBlue_128";
        }
        else if (difficulty < 2)
        {
            opponentAvatarBG.spriteName = "avatar_FrameBlueSilver_128";
        }
        else
        {
            opponentAvatarBG.spriteName = "avatar_FrameBlueGold_128";
        }

    }
	
	public IEnumerator PreGameSequence(bool lvlSelectShowing) {
		Show (lvlSelectShowing);
		// Resetting the tween and switching the particle off lets the sequence replay for each
		// match.
		vsTween.ResetAsForward();
		particle.SetActive(false);

		SetupVSScreen();
		userDisplay.SetupDisplay(KeychainPrefs.GetString(DataKeys.USER_NAME_KEY), KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY));	
		opponentDisplay.SetupDisplay(KeychainPrefs.GetString(DataKeys.CURRENT_OPPONENT_NAME), KeychainPrefs.GetString(DataKeys.CURRENT_OPPONENT_AVATAR));
		yield return new WaitForEndOfFrame();
        
		// The waits from here add up to 5.2 seconds before Hide: 1.0, 0.7, 0.5, 0.25, 0.05, 0.7
		// and 2.0.
		yield return new WaitForSeconds(1.0f);
		userDisplay.ShowPlayer();
        
		yield return new WaitForSeconds(.7f);

		// short glance, play sound
		SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/orch_hit2", SoundManager.SoundType.GUISounds);
		
		yield return new WaitForSeconds(.5f);

		vsTween.Play(true);
        
		yield return new WaitForSeconds(.25f);
		
		SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/flame", SoundManager.SoundType.GUISounds);

		particle.SetActive(true);
		yield return new WaitForSeconds(.05f);

		opponentDisplay.ShowPlayer();
		
		yield return new WaitForSeconds(.7f);
		
		SoundManager.GetInstance.PlaySoundFromResources ("Sounds/Arcomage/orch_hit1", SoundManager.SoundType.GUISounds);

		yield return new WaitForSeconds(2.0f);
		// Hide so players can tap away
		Hide();
	}
	
	private void Skip() {}
}
