/*
 * Marks a reel symbol as filler, exposes its sprite and orders symbols by object name.
 */
using UnityEngine;
using System;

public class ReelSymbol : MonoBehaviour, IComparable< ReelSymbol >
{
	public bool isFiller;

	public UISprite sprite
	{
		get { return GetComponent<UISprite>(); }
	}
	
	public int CompareTo(ReelSymbol obj)
	{
		return this.name.CompareTo(obj.name);
	}
}
