using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Grid")]
public class UIGridOffset : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement;
	
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine = 0;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	public int xOffset = 0;
	public int yOffset = 0;


	bool mStarted = false;

	/// <summary>
	/// Position all children as soon as play begins.
	/// </summary>

	void Start ()
	{
		mStarted = true;
		Reposition();
	}

	/// <summary>
	/// Force-reposition the children when we're animating the grid's properties in edit mode.
	/// Reposition is an expensive function so we should avoid calling it in Update whenever possible.
	/// </summary>
	
	void Update ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Sort by name.
	/// </summary>

	static public int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

	/// <summary>
	/// Align all children on the X axis and enable/disable them if necessary.
	/// </summary>

	public void Reposition ()
	{
		if (!mStarted)
        {
            repositionNow = true;
            return;
        }

        

		Transform myTrans = transform;
		int x = 0, rowNum = 0;
		
		if (sorted)
		{
			List<Transform> list = new List<Transform>();

			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				if (t)
				{
					if (!hideInactive || NGUITools.GetActive(t.gameObject))
					{
						
						list.Add(t);
					}
				}
			}
			list.Sort(SortByName);
			
			for (int i = 0, imax = list.Count; i < imax; ++i)
			{
				Transform t = list[i];
				
				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
				
				float depth = t.localPosition.z;

				t.localPosition = (arrangement == Arrangement.Horizontal) ?
					new Vector3(cellWidth * x + xOffset, -cellHeight *rowNum + yOffset, depth) :
					new Vector3(cellWidth * rowNum + xOffset, -cellHeight * x + yOffset, depth);
				
			
				if (++x >= maxPerLine && maxPerLine > 0)
				{
					x = 0;
					++rowNum;
				}
			}
		}
		else
		{
			
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);

				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
				
				float depth = t.localPosition.z;
	
				t.localPosition = (arrangement == Arrangement.Horizontal) ?
					new Vector3(cellWidth * x + xOffset, -cellHeight * rowNum + yOffset, depth) :
					new Vector3(cellWidth * rowNum + xOffset, -cellHeight * x + yOffset, depth);
	
				if (++x >= maxPerLine && maxPerLine > 0)
				{
					x = 0;
					++rowNum;
				}
				
			}
		}
		
		// Update the scroll bars of the draggable panel, if any
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

		if (drag != null) drag.UpdateScrollbars(true);
	}

	
}
