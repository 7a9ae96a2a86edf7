/*
 * Empty MonoBehaviour used as the base type of the item button components.
 */
using UnityEngine;

public class ItemButton : MonoBehaviour
{
}
