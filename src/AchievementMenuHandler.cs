/*
 * Menu handler for the achievements screen. Activate and Deactivate hand off to the
 * AchievementsManager singleton, and the fixed properties hide banners, allow the back button and
 * add the screen to the menu stack.
 */
using UnityEngine;

public class AchievementMenuHandler : MonoBehaviour, IMenuHandler
{
    public void Activate()
    {
        AchievementsManager achievementManager = AchievementsManager.GetInstance;
        achievementManager.Activate();
    }

    public void Deactivate()
    {
        AchievementsManager achievementManager = AchievementsManager.GetInstance;
        achievementManager.Deactivate();
    }


    public bool ShowBanners
    {
        get
        {
            return false;
        }
    }

    public bool CanUseBackButton
    {
        get
        {
            return true;
        }
    }

    public bool AddToMenuStack
    {
        get
        {
            return true;
        }
    }
}
