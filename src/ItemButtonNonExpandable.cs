/*
 * Subclass of ItemButtonWithNonBuyable that adds no members of its own.
 */
using UnityEngine;

public class ItemButtonNonExpandable : ItemButtonWithNonBuyable
{
}
