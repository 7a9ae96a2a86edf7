/*
 * When a collider enters the trigger, it either points the TileGenerator's current and next tile
 * at this script's assigned tiles or switches the generator's tutorial flag off, depending on
 * triggerType.
 */
using UnityEngine;

public class TutorialTileScript : MonoBehaviour
{
	public enum TriggerType
	{
		function,
		tutorialOff
	};
	
	TileGenerator tileGenerator;
	
	public Collider tutorialObstacle;
	public Tile currTile;
	public Tile nextTile;
	public TriggerType triggerType;

	public void  Start ()
	{
		// Finds the first TileGenerator in the scene; OnTriggerEnter uses it without a null check.
		tileGenerator = FindObjectOfType(typeof(TileGenerator)) as TileGenerator;
	}

	void  OnTriggerEnter ( Collider tutorialTrigger  )
	{
		if( triggerType == TriggerType.function )
		{
			// The tile center is also taken from currTile, so currTile must be assigned for this
			// trigger type.
			tileGenerator.currentTile = currTile;
			tileGenerator.nextTile = nextTile;
			tileGenerator.currentTileCenter = currTile.transform.position;
		}
		if( triggerType == TriggerType.tutorialOff)
			tileGenerator.tutorial = false;
	}



}
