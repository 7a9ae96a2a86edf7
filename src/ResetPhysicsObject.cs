/*
 * Remembers the starting local pose of each listed object and can put the objects back later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResetPhysicsObject :MonoBehaviour {

    public List<Transform> objects;
    [HideInInspector]
    List<Vector3> positions;
    [HideInInspector]
    List<Quaternion> rotations;

    void Awake()
    {
        positions = new List<Vector3>();
        rotations = new List<Quaternion>();

        // Null entries get placeholders, so positions and rotations stay index-aligned with
        // objects.
        foreach (Transform trans in objects)
        {
            if (trans)
            {
                positions.Add(trans.localPosition); //same as local, since objects are children of pickups
                rotations.Add(trans.localRotation);
            }
            else
            {
                positions.Add(Vector3.zero);
                rotations.Add(Quaternion.identity);
            }
        }

    }

    /// <summary>
    /// Restores the pose only. Rigidbody velocities are left as they are, and objects must keep the
    /// order they had in Awake.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i])
            {
                objects[i].localPosition = positions[i];
                objects[i].localRotation = rotations[i];
            }
        }
    }


}
