/*
 * Empty MonoBehaviour component with nothing beyond the base class.
 */
using UnityEngine;

public class PauseButtonScript : MonoBehaviour
{
}
