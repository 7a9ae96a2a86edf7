/*
 * Turns the object to face the player only while its renderer is visible, the game has started and
 * the player is more than 20 units away, measured on the ground plane.
 */
using UnityEngine;

public class CharacterLookAt : MonoBehaviour {

    PlayerController player;
    public Renderer myRenderer;

	// Use this for initialization
	void Start ()
    {
        player = PlayerController.GetInstance;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (myRenderer.isVisible)
        {
            if (player == null)
                player = PlayerController.GetInstance;

            if (Vector2.Distance(new Vector2(player.transform.position.x, player.transform.position.z), new Vector2(transform.position.x, transform.position.z)) > 20 && TileGenerator.GetInstance.startGame)
            {
                transform.LookAt(player.transform);
            }
        }
	}
}
