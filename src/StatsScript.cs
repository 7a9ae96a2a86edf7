/*
 * Empty MonoBehaviour component that declares nothing of its own.
 */
using UnityEngine;

public class StatsScript : MonoBehaviour {
}
