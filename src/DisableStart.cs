/*
 * Marks the runner's starting road: the group holding the first path tiles and the spot of the
 * second tile, which TileGenerator reads through the instance when it builds its tile map.
 */
using UnityEngine;

public class DisableStart : MonoBehaviour
{
	public static DisableStart instance;

	public Transform secondTile;
	public Tile[] startPathTiles;

	private void Awake()
	{
		instance = this;
	}
}
