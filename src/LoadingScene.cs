/*
 * Holds scene references to a loading text transform and the game HUD.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour
{
	public Transform loadingText;
    public GameHud gameHud = null;

    private void Awake()
    {
    }

}
