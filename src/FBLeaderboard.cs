/*
 * Exposes two Activate overloads, with and without scores, both empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBLeaderboard : MonoBehaviour
{
    public void Activate()
    {
    }

    public void Activate(List<FBScore> scores)
    {
    }
}
