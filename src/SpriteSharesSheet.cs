/*
 * Empty marker component, listed under Sprite in the Add Component menu.
 */
using UnityEngine;

[AddComponentMenu("Sprite/SpriteSharesSheet")]
public class SpriteSharesSheet : MonoBehaviour
{
}
