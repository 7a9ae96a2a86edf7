/*
 * After SwipeStarted, watches the pointer and sends CardHit to this object's components once it
 * moves more than 100 pixels vertically: downward for non-collection cards, upward for collection
 * cards. Drifting more than 60 pixels sideways cancels tracking.
 */
using UnityEngine;
	
public class SwipeToTransferDetector : MonoBehaviour {

	Vector3 touchStart;
	bool trackingSwipe =false;
	
	public bool isCollection ;

	void Start () {
	
	}
	
	void Update () {
		if (trackingSwipe)
		{
			float x = touchStart.x - Input.mousePosition.x;
			float y = touchStart.y - Input.mousePosition.y;
			
			if ( x > 60 || x < -60)
			{
				SwipeStopped();
			}
			else 
			{
				if (y > 100 && !isCollection)
				{
					SwipeStopped();
					SendMessage("CardHit");
				}
				if (y < -100 && isCollection)
				{
					SwipeStopped();
					SendMessage("CardHit");
				}
				
			}
			
		}
	}
	
	public void SwipeStarted()
	{
		touchStart = Input.mousePosition;
		trackingSwipe = true;
	}
	
	public void SwipeStopped()
	{
		trackingSwipe = false;
	}
}
