/*
 * Empty MonoBehaviour component that adds no fields or behaviour.
 */
using UnityEngine;

public class ObjectivesScript : MonoBehaviour
{

}
