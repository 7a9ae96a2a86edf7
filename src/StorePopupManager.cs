/*
 * The store popup that the HUD and the game-over screen hold a reference to; no code calls into it.
 */
using UnityEngine;

public class StorePopupManager : MonoBehaviour
{
}
