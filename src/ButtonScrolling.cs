/*
 * Moves a UIDraggablePanel on the same GameObject one grid cell at a time and keeps track of the
 * current element. GoToNext and GoToPrevious step the panel by one cell, and in horizontal mode
 * they wrap at either end. OnDragFinished turns the panel position into a fraction of its bounds,
 * and UpdateElementForPosition maps that fraction to an element index. Setting startOnElement
 * animates the drag amount to that element through UpdatePosition.
 */
using UnityEngine;
using System.Collections;

public class ButtonScrolling : MonoBehaviour {
	public bool shouldWrap;
	
	public UIGrid grid;
	
	public int numberOfItems;
	
	[HideInInspector]
	[SerializeField]
	private int mNumberOfElements;

	public bool scrollsUpDown = true;
	
	public int numberOfElements
	{
		get { return mNumberOfElements; }
		set
		{
			// dragIncrement is 1 divided by the count, so 4 elements give 0.25. It is only
			// recomputed when the value changes to a nonzero count, and it is not serialized, so
			// it stays 0 until this setter runs.
			if (mNumberOfElements != value)
			{
				mNumberOfElements = value;
				
				if (numberOfElements != 0)
				{
					dragIncrement = 1f / (numberOfElements);
				}
			}
		}
	}
	
	[SerializeField][HideInInspector]private int mStartOnElement;
	
	public int startOnElement
	{
		get { return mStartOnElement; }
		set
		{
			mStartOnElement = value;
			currentElement = mStartOnElement;
			StartCoroutine(UpdatePosition());
		}
	}
	
	private int currentElement;
	
	
	
	
	private float dragIncrement;
	
	private UIDraggablePanel scrollPanel;
	
	private bool goingToNext;


	// Use this for initialization
	void Awake () {
		scrollPanel = GetComponent<UIDraggablePanel>();
		
		if(!scrollPanel){
			Debug.LogError("ButtonScrolling should be on UIDraggablePanel");
		}
	}
	
	void GoToNext(){
		GameHud.GetInstance.PlayButtonSound();
		
		// This only logs; the move below still runs with a count of zero.
		if(numberOfItems == 0){
			Debug.LogError("Next pressed, but number of items is zero. Make sure ButtonScrolling components is dragged into ProductPanel");
			
		}
		if (!scrollsUpDown)
		{
			// Example with 3 items 100 wide: the stops are 0, -100 and -200. From -200 the test
			// fails, and the panel jumps +200 back to the first item.
			if (scrollPanel.transform.localPosition.x > -1 * (grid.cellWidth * (numberOfItems-1)))
			{
				scrollPanel.MoveRelative(new Vector3(grid.cellWidth * -1, 0, 0));
			}
			else
			{
				scrollPanel.MoveRelative(new Vector3(grid.cellWidth * (numberOfItems-1), 0, 0));
			}
		}
		else {
			// In vertical mode the panel stops at the last item instead of wrapping.
			if (scrollPanel.transform.localPosition.y > -1 * (grid.cellHeight * (numberOfItems-1)))
			{
				scrollPanel.MoveRelative(new Vector3(0, grid.cellHeight * -1, 0));
			} 
		}
		
	}
	
	void GoToPrevious(){
		GameHud.GetInstance.PlayButtonSound();
		
		if(numberOfItems == 0){
			Debug.LogError("Previous pressed, but number of items is zero. Make sure ButtonScrolling components is dragged into ProductPanel");
			
		}
		if (!scrollsUpDown)
		{
			// Mirrors GoToNext: from 0 the panel jumps to the last item.
			if (scrollPanel.transform.localPosition.x < 0)
			{
				scrollPanel.MoveRelative(new Vector3(grid.cellWidth , 0, 0));
			}
			else
			{
				scrollPanel.MoveRelative(new Vector3(-1 * grid.cellWidth * (numberOfItems -1), 0, 0));
			}
		}
		else {
			if (scrollPanel.transform.localPosition.y < 0)
			{
				scrollPanel.MoveRelative(new Vector3(0,grid.cellHeight , 0));
			} 
		}
	}
	
	
	
	
	
	IEnumerator UpdatePosition(){
		
		float endX = 0;
		float endY = 0;
		
		
		if (scrollsUpDown)
		{
			// The target drag amount is currentElement times dragIncrement, so element 2 of 4
			// gives 0.5.
			endY = currentElement * dragIncrement;
		}
		else
		{
			endX = currentElement * dragIncrement;
		}

		
		float startX = endX - dragIncrement;
		float startY = endY - dragIncrement;
		
		// When goingToNext is false, the animation starts one increment past the target and moves
		// back; otherwise it starts one increment before.
		if (goingToNext == false)
		{
			startX = endX + dragIncrement;
			startY = endY + dragIncrement;
		}
		
		float currX  = startX;
		float currY  = startY;
		float track  = 0.0f;
		
		while((goingToNext == true && currX < endX && currY < endY) || (goingToNext == false && (currX > endX && currY > endY)))
		{
			// track rises by four per second, so Lerp reaches the target after about a quarter
			// second, and the loop ends once both axes arrive.
			track += Time.deltaTime * 4.0f;
			
			currX         = Mathf.Lerp(startX, endX, track);
			currY         = Mathf.Lerp(startY, endY, track);
			
			scrollPanel.SetDragAmount(currX, currY, false);
			
			yield return null;
		}
	}
	
	
	
	void OnDragFinished(){
		if (scrollsUpDown)
		{
			float yPos = scrollPanel.transform.localPosition.y;
			
			float barPer = ((yPos - scrollPanel.bounds.min.y) / (scrollPanel.bounds.max.y - scrollPanel.bounds.min.y));
			
			UpdateElementForPosition(barPer);
		}
		else
		{
			float xPos = scrollPanel.transform.localPosition.x;
			
			float barPer = ((xPos - scrollPanel.bounds.min.x) / (scrollPanel.bounds.max.x - scrollPanel.bounds.min.x));
			
			UpdateElementForPosition(barPer);
		}
		
		
	}
	
	void UpdateElementForPosition (float pos)
	{
		if (dragIncrement <= 0f)
		{
			return;
		}

		int tmp = 0;
		
		// Picks the first slot whose upper edge reaches pos. For example, pos 0.6 with an
		// increment of 0.25 stops at p = 0.5 and sets element 2. A pos beyond every slot leaves
		// currentElement unchanged.
		for (float p = 0f; p <= 1f; p += dragIncrement)
		{
			if (p + dragIncrement >= pos)
			{
				currentElement = tmp;
				
				break;
			}
			
			tmp++;
		}
	}
}
