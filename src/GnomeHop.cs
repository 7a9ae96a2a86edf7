/*
 * Makes an object bob up and down on its local y while enabled. StartHopping schedules Hop at
 * random intervals, and Hop starts HopRoutine only when no hop is already running.
 */
using UnityEngine;
using System.Collections;

public class GnomeHop : MonoBehaviour
{
    Transform myTransform;

    public bool _enabled;
    public bool hopping;
    public bool chaser;

    void Awake()
    {
        myTransform = transform;
    }

    public void StartHopping()
    {
        _enabled = true;
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, 0, myTransform.localPosition.z);
        // The delay (0.5–1.5 s) and the repeat rate (0.25–1 s) are each drawn once per call.
        InvokeRepeating("Hop", Random.Range(.5f, 1.5f), Random.Range(.25f, 1f));
    }

    public void StopHopping()
    {
        _enabled = false;
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, 0, myTransform.localPosition.z);
        CancelInvoke("Hop");
    }

    void Hop()
    {
        if (!hopping)
        {
            StartCoroutine(HopRoutine());
        }
    }

    IEnumerator HopRoutine()
    {
        hopping = true;
        // Integer Range excludes the top value, so this gives 10 to 14 steps. Example: 12 steps
        // lift the object by 0.48 times up.y, then bring it back down.
        int randomIndex = Random.Range(10, 15);
        for (int i = 0; i < randomIndex; i++)
        {
            myTransform.localPosition = myTransform.localPosition + Vector3.Scale(new Vector3(0, .04f, 0), myTransform.up);
            if (!chaser)
            {
                yield return new WaitForSeconds(.025f);
            }
            else
            {
                // This wait is shorter than a frame, so a chaser moves one step per frame.
                yield return new WaitForSeconds(.0005f);
            }
        }
        for (int i = 0; i < randomIndex; i++)
        {
            myTransform.localPosition = myTransform.localPosition - Vector3.Scale(new Vector3(0, .04f, 0), myTransform.up);
            if (!chaser)
            {
                yield return new WaitForSeconds(.025f);
            }
            else
            {
                yield return new WaitForSeconds(.0005f);
            }
        }
        hopping = false;
    }  
}
