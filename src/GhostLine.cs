/*
 * Moves a UI marker along z to show an opponent's recorded race progress against the local player.
 * StartLine splits the track into equal segments, one per split time. MoveLine then lerps the
 * marker through each segment over 1.5 times its recorded time and draws it compressed toward the
 * player. If the marker finishes the last segment ahead of the player, MoveToFinish keeps that gap
 * until the finish line. FixedUpdate turns recorded stumble times into a red flash through the
 * Stumble coroutine.
 */
using UnityEngine;
using System.Collections;

public class GhostLine : MonoBehaviour
{
    public UISprite ghostLineBackground;
    public UILabel nameLabel;

    private Transform player;

    public UITextureHelper opponentPortrait;

    private float prevSplitTime;
    private float startTime;

    /// <summary>
    /// Recorded per-segment times; StartLine indexes element 0 and divides by the length, so it
    /// needs a non-empty array.
    /// </summary>
    private float[] opponentSplitTimes;
    private float[] opponentStumbleTimes;
    private int currDataIndex = 0;
    private int currStumbleIndex = 0;

    private float raceStartTime = 0;

    private float startDist;
    private float targetDist;

    private Transform myTransform;

    private bool moveLine = false;
    private bool moveToFinish = false;

    private float lastDistanceFromPlayer = 0;

    private float finishLineDistance = 0;

    public void StartLine(float time)
    {
        Profile.StartProfile("GhostLine StartLine");
        ghostLineBackground.color = Color.white;

        player = PlayerController.GetInstance.transform;

        currStumbleIndex = 0;
        raceStartTime = Time.time;
        startTime = time;
        myTransform = transform;

        startDist = myTransform.position.z;
        // Example: a track length of 1000 with 10 splits gives 100-unit segments.
        targetDist = startDist + (PlayerController.GetInstance.trackLength / opponentSplitTimes.Length);

        currDataIndex = 0;
        moveLine = true;
        moveToFinish = false;
        lastDistanceFromPlayer = 0;

        finishLineDistance = startDist + PlayerController.GetInstance.trackLength;

        prevSplitTime = opponentSplitTimes[currDataIndex];

        LoadNameAndPicture();
    }

    void Update()
    {
        Profile.StartProfile("GhostLine Update");

        if (moveLine)
        {
            MoveLine();
        }
        else if (moveToFinish)
        {
            MoveToFinish();
        }

        Profile.EndProfile("GhostLine Update");
    }

    void FixedUpdate()
    {
        if (moveLine && opponentStumbleTimes != null)
        {
            // Stumble times use the same 1.5 scaling as the splits, so a stumble recorded at 4
            // fires after 6 s. Each FixedUpdate advances at most one stumble, and a new one
            // restarts the flash.
            if (currStumbleIndex < opponentStumbleTimes.Length && opponentStumbleTimes[currStumbleIndex] < (Time.time - raceStartTime) / 1.5f)
            {
                currStumbleIndex++;
                StopCoroutine("Stumble");
                StartCoroutine("Stumble");
            }
        }
    }

    void MoveLine()
    {
        Vector3 playerPos = player.position;
        Vector3 pos = myTransform.position;

        // Lerp clamps at 1, so once 1.5 times the split time has passed, z reaches targetDist; a
        // split of 8 takes 12 s.
        pos.z = Mathf.Lerp(startDist, targetDist, ((Time.time - startTime) / 1.5f) / opponentSplitTimes[currDataIndex]);

        // This keeps the uncompressed progress for the segment check below, before the displayed z
        // is pulled toward the player.
        float distFromTarget = pos.z;

        float distance = pos.z - playerPos.z;
        // The displayed gap is shrunk to 25% when ahead and 2.5% when behind: with the player at
        // 100, a ghost at 120 shows at 105 and one at 80 shows at 99.5.
        if (distance > 0)
        {
            pos.z = playerPos.z + (distance * .25f);
        }
        else
        {
            pos.z = playerPos.z + (distance * .025f);            
        }
        
        myTransform.position = pos;


        if (distFromTarget >= targetDist)
        {
            currDataIndex++;

            // After the last segment the marker stops. It then follows the player only if it ended
            // ahead.
            if (currDataIndex >= opponentSplitTimes.Length)
            {
                moveLine = false;
                if (myTransform.position.z > player.position.z)
                {
                    lastDistanceFromPlayer = myTransform.position.z - player.position.z;
                    moveToFinish = true;
                }
            }
            else
            {
                startTime = Time.time;
                startDist = targetDist;
                targetDist = targetDist + (PlayerController.GetInstance.trackLength / opponentSplitTimes.Length);
                prevSplitTime = opponentSplitTimes[currDataIndex];
            }
        }
    }

    void MoveToFinish()
    {
        Vector3 pos = myTransform.position;
        pos.z = player.position.z + lastDistanceFromPlayer;
        myTransform.position = pos;
        // Clamped so the marker never passes the finish line.
        if (myTransform.position.z > finishLineDistance)
        {
            moveToFinish = false;
            pos = myTransform.position;
            pos.z = finishLineDistance;
            myTransform.position = pos;
        }
    }

    IEnumerator Stumble()
    {
        ghostLineBackground.color = Color.red;
        yield return new WaitForSeconds(1.5f);

        float colorChangeStart = Time.time;

        // The red holds for 1.5 s, then fades to white over 3 s.
        while (Time.time < colorChangeStart + 3f)
        {
            ghostLineBackground.color = Color.Lerp(Color.red, Color.white, (Time.time - colorChangeStart) / 3f);
            yield return new WaitForEndOfFrame();
        }

        ghostLineBackground.color = Color.white;
    }

    void LoadNameAndPicture()
    {
        // Fallback order: no session or no opponent data shows a generic name and the default
        // portrait. Game data is checked before Opponent data. A web portrait is used only when a
        // user id is present.
        if (GameState.multiplayerSession == null)
        {
            nameLabel.text = "OPPONENT";
            opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
            return;
        }
        else
        if (GameState.multiplayerSession.Game != null)
        {
            nameLabel.text = GameState.multiplayerSession.Game.OtherName;
            if (GameState.multiplayerSession.Game.OtherUserId.HasValue)
            {
                string imageUrl = string.Format("https://graph.facebook.com/{0}/picture?type=large", GameState.multiplayerSession.Game.OtherUserId.Value);
                opponentPortrait.LoadImageFromWeb(imageUrl);
            }
            else
            {
                opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
            }
        }
        else if (GameState.multiplayerSession.Opponent != null)
        {
            nameLabel.text = GameState.multiplayerSession.Opponent.Name;
            if (GameState.multiplayerSession.Opponent.UserId.HasValue)
            {
                string imageUrl = string.Format("https://graph.facebook.com/{0}/picture?type=large", GameState.multiplayerSession.Opponent.UserId.Value);
                opponentPortrait.LoadImageFromWeb(imageUrl);
            }
            else
            {
                opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
            }
        }
        else
        {
            nameLabel.text = "OPPONENT";
            opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
        }
    }
}
