/*
 * ItemButton subclass that adds no fields or methods of its own.
 */
using UnityEngine;

public class ItemButtonExpandable : ItemButton
{
}
