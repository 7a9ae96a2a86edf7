/*
 * Holds practice-match starting values and test settings set in the Inspector and reached through
 * a static instance assigned in Awake; NewVisualsCoordinator reads showAiDebug from it.
 */
using UnityEngine;

public class PracticeMatchSettings : MonoBehaviour
{
    public static PracticeMatchSettings instance;
    public int startingTower;
    public int startingWall;
    public int startingMagic;
    public int startingGems;

    public string deckName;

    public int numberOfTestMatches;
    public bool runningTests = false;

    [HideInInspector]
    public bool showAiDebug = false;

    public float timescale = 10f;

    void Awake()
    {
        instance = this;
    }
}
