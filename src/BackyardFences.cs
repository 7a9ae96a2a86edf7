/*
 * Shows or hides a whole fence by switching every renderer and collider under fenceParent
 * together. Awake caches these components once and starts the fence hidden, so children added
 * later are not affected.
 */
using UnityEngine;

public class BackyardFences : MonoBehaviour {

    public Transform fenceParent;

    MeshRenderer[] slats;
    Collider[] colliders;

    public bool _enabled = false;

	// Use this for initialization
	void Awake ()
    {
        slats = fenceParent.GetComponentsInChildren<MeshRenderer>();
        colliders = fenceParent.GetComponentsInChildren<Collider>();
        Off();
	}


    public void Off()
    {
        foreach(MeshRenderer m in slats)
        {
            m.enabled = false;
        }

        foreach (Collider c in colliders)
        {
            c.enabled = false;
        }

        _enabled = false;
    }


    public void On()
    {
        foreach (MeshRenderer m in slats)
        {
            m.enabled = true;
        }

        foreach (Collider c in colliders)
        {
            c.enabled = true;
        }

        _enabled = true;
    }

}
