/*
 * Empty ItemButton subclass, itself the base of ItemButtonNonExpandable.
 */
using UnityEngine;

public class ItemButtonWithNonBuyable : ItemButton
{
}
