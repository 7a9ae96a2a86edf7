/*
 * Empty MonoBehaviour component with no members defined here.
 */
using UnityEngine;

public class StatsButtons : MonoBehaviour {
}
