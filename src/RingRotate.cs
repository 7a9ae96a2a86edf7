/*
 * Spins the listed ring transforms about their local up axis while the RingGroup on the same
 * object is on; Start disables this component when that group is missing or has no rings.
 */
using UnityEngine;
using System.Collections.Generic;

public class RingRotate : MonoBehaviour {

    private RingGroup ringGroup;
    public List<Transform> rings;
    private int ringCount;

    // Use this for initialization
    void Start()
    {
        ringGroup = GetComponent<RingGroup>();
        if (ringGroup == null || ringGroup.rings == null || ringGroup.rings.Count == 0)
        {
            enabled = false;
            return;
        }
            
        ringCount = ringGroup.rings.Count;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (ringGroup.on)
        {
            Vector3 up = Vector3.up * (Time.deltaTime * 100);
            Quaternion rot = Quaternion.Euler(up);

            // Stops at the shorter of the group's ring count and this list, so mismatched lengths
            // never index past either.
            for (int i = 0; rings != null && i < ringCount && i < rings.Count; i++)
            {
                rings[i].localRotation = rings[i].localRotation * rot;
            }
        }
    }
}
