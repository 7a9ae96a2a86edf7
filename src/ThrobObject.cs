/*
 * Pulses an object's x and y scale each frame, stepping by 0.01 and reversing direction at 1.0 and
 * 0.7. Z scale is never touched.
 */
using UnityEngine;

public class ThrobObject : MonoBehaviour
{
    bool bigger = false;
    private float currentThrob = 0;
    private Transform myTransform;
	
	
	void Start ()
	{
        myTransform = transform;
	}
	
	void Update () 
    {
        if (bigger)
        {
            myTransform.localScale += new Vector3(0.01f, 0.01f, 0.0f);
        }
        else
        {
            myTransform.localScale -= new Vector3(0.01f, 0.01f, 0.0f);
        }
        
        

        // The direction flips only after a bound is crossed, so the scale overshoots by up to one
        // step, for example reaching 1.01 before it shrinks.
        if (myTransform.localScale.x > 1.0f)
        {
            bigger = false;
        }
        else if (myTransform.localScale.x < 0.7f)
        {
            bigger = true;
        }

    }	
}
