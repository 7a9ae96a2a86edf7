// Stand-in for NGUI's UIAtlas: a named list of sprites with their outer and inner rectangles in pixels.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	List<Sprite> sprites = new List<Sprite>();

	public List<Sprite> spriteList { get { return sprites; } set { sprites = value ?? new List<Sprite>(); } }

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < sprites.Count; ++i)
			if (sprites[i] != null && sprites[i].name == name) return sprites[i];
		return null;
	}
}
