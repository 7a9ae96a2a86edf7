/*
 * When the player hits a bucket, PaintBucket reports it to the PaintBuckets on its parent. That
 * script throws every other bucket away and turns off their colliders.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaintBucket : MonoBehaviour
{
    PaintBuckets parentScript;

    void Start()
    {
        parentScript = transform.parent.GetComponent<PaintBuckets>();
    }

    void OnCollisionEnter(Collision hit)
    {
        if (hit.gameObject.CompareTag("Player"))
        {
            parentScript.Collided(transform, hit);
        }
    }
}

public class PaintBuckets : MonoBehaviour
{
    public List<Transform> buckets;
    /// <summary>
    /// Index-matched to buckets and filled only in Awake, so buckets must be assigned before then
    /// and not reordered afterwards.
    /// </summary>
    List<Collider> colliders;
    List<Rigidbody> rigidbodies;

    bool _enabled;

    void Awake()
    {
        colliders = new List<Collider>();
        rigidbodies = new List<Rigidbody>();

        foreach(Transform trans in buckets)
        {
            colliders.Add(trans.GetComponent<Collider>());
            rigidbodies.Add(trans.GetComponent<Rigidbody>());
        }
        _enabled = true;
    }

    public void Collided(Transform paintBucket, Collision hit)
    {
        if (!_enabled)
        {
            return;
        }

        for (int i = 0; i < buckets.Count; i++)
        {
            if (buckets[i] != paintBucket)
            {
                // Uses the reversed normal of the hit bucket's first contact, with 40 added
                // upward.
                Vector3 forceVector = hit.contacts[0].normal * -100f;
                forceVector.y += 40f;

                rigidbodies[i].AddForce(forceVector);
                colliders[i].enabled = false;
            }
        }
    }

    public void SetEnabled(bool enable)
    {
        // Colliders change only when the state flips. So SetEnabled(true) restores colliders that
        // Collided turned off only if SetEnabled(false) came first.
        if (enable && !_enabled || !enable && _enabled)
        {
            for (int i = 0; i < buckets.Count; i++)
            {
                colliders[i].enabled = enable;
            }
        }
        _enabled = enable;
    }

}
