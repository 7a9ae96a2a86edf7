/*
 * Empty Unity component; attaching it adds no behavior of its own.
 */
using UnityEngine;
using Prime31;

public class FlurryEventListener : MonoBehaviour
{
}
