/*
 * Detects a swipe from drag and press events on this object. Drag deltas add up while a touch is
 * held, and once both axes pass their minimums the swipe counts as recognized. Later drags are
 * then ignored. On release, a recognized swipe sends TargetMethod to the target object with this
 * object as its argument. Every release returns the recognizer to waiting and clears the total.
 */
using UnityEngine;


/// <summary>
/// 
/// Recognizes a simple swipe motion. 
/// 
/// </summary>
/// 
/// <example>
/// <code>
/// GameObject go =new GameObject("SwipeRecognizer");
/// go.AddComponent&lt;UISwipeRecognizer>();
/// UISwipeRecognizer SR = go.GetComponent&lt;UISwipeRecognizer>();
/// SR.TargetGameObject = $MYOBJECT$; // defaults to self if not set
/// SR.TargetMethod = $MYMETHOD$; // defaults to OnSwipe if not set
/// go.transform.parent = $PARENT$;
/// go.layer = LayerMask.NameToLayer("Default");
/// 
/// void $MYMETHOD$(GameObject g)
/// {
///     if (g == $MYOBJECT$)
///     {
///         // swipe dude!
///     }
/// }
/// </code>
/// </example>

public class UISwipeRecognizer : MonoBehaviour {

    /// <summary>
    /// The swipe must exceed this distance on the x axis and MinY on the y axis; a purely
    /// horizontal drag never qualifies.
    /// </summary>
    public float MinX = 1;
    public float MinY = 1;
    public string TargetMethod = "OnSwipe";
    public GameObject TargetGameObject;

    private enum State
    {
        WaitingForTouch, RecognizingSwipe,RecognizedSwipe
    }

    private Vector2 currentSwipeLength;

    private State stateInternal = State.WaitingForTouch;

    private State state           
    {
        get
        {
            return stateInternal;
        }
        set
        {
            stateInternal = value;
            // The total is kept only while entering RecognizedSwipe; each other state change
            // clears it.
            if (value != State.RecognizedSwipe)
            {
                currentSwipeLength = Vector2.zero;
            }
        }
    }


    private void OnDrag(Vector2 delta)
    {
        switch (state)
        {
            case State.WaitingForTouch:
                state = State.RecognizingSwipe;
                AddDelta(delta);
                break;
            case State.RecognizingSwipe:
                AddDelta(delta);
                break;
            case State.RecognizedSwipe:
                break;
        }
    }

    private void OnPress(bool isDown)
    {
        if (!isDown)
        {
            if (state == State.RecognizedSwipe)
            {
                GameObject go = TargetGameObject;
                
                if(TargetGameObject == null)
                {
                    go = gameObject;
                }

                string targetMethodName = TargetMethod ?? "OnSwipe";

                // Sent with DontRequireReceiver, so a target that has no such method is skipped
                // without an error.
                go.SendMessage(targetMethodName, gameObject, SendMessageOptions.DontRequireReceiver);
            }

            state = State.WaitingForTouch;
        }
    }

    private void AddDelta(Vector2 delta)
    {
        currentSwipeLength += delta;
        // Example: MinX and MinY of 1 with drags of (5,0) then (0,2) give a total of (5,2), and
        // both checks pass on the second drag.
        bool swipeRecognizedX = Mathf.Abs(currentSwipeLength.x) > MinX;
        bool swipeRecognizedY = Mathf.Abs(currentSwipeLength.y) > MinY;
        if (swipeRecognizedX && swipeRecognizedY)
        {
            state = State.RecognizedSwipe;
        }
    }
}
