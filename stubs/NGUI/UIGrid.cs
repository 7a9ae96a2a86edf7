// Stand-in for NGUI's UIGrid (this project's copy): lays its active children out in cells, in child order, by name when sorted, or by overrideSort; gridItems lists them in that order.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine = 0;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public List<Transform> gridItems = new List<Transform>();
	public System.Comparison<Transform> overrideSort;

	protected void Start()
	{
		Reposition();
	}

	protected void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// This lays the children out at once, even before Start; NGUI's grid instead sets
	/// repositionNow and waits for Start.
	/// </summary>
	public void Reposition()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || NGUITools.GetActive(t.gameObject))) list.Add(t);
		}
		// Names are compared ordinally here; NGUI sorts them with string.Compare.
		if (overrideSort != null) list = list.OrderBy(t => t, Comparer<Transform>.Create(overrideSort)).ToList();
		else if (sorted) list = list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();

		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		gridItems = list;

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
	}
}
