/*
 * Merges scene objects into static batches once, when the component wakes, with this object as the
 * batch root. The objects come from the direct children of useChildrenOf if it is set, otherwise
 * from the useObjects array.
 */
using UnityEngine;

public class StaticGrouper : MonoBehaviour
{
    public GameObject[] useObjects;
    public GameObject useChildrenOf;

    void Awake()
    {
        // When useChildrenOf is set, useObjects is ignored even if it is filled in.
        if (useChildrenOf != null)
        {
            GameObject[] children = new GameObject[useChildrenOf.transform.childCount];
            // GetChild walks only direct children, so grandchildren are not passed to Combine.
            for (int c = 0; c < useChildrenOf.transform.childCount; c++)
            {
                children[c] = useChildrenOf.transform.GetChild(c).gameObject;
            }
            StaticBatchingUtility.Combine(children, gameObject);
        }
        else if (useObjects != null && useObjects.Length > 0)
        {
            StaticBatchingUtility.Combine(useObjects, gameObject);
        }
    }
}
