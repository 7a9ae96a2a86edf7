/*
 * Inspector data describing one collectable, its caption, death type, and textures.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
	public string caption;
	public GameOverScript.DeathType myDeathType;
	public string validStreaker;
	public Texture2D collectionTexture;
	public Texture2D inactiveCollectionTexture;
}
