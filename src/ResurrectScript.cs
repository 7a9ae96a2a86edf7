/*
 * Declares a Unity component with no members, so attaching it to a GameObject adds no behaviour of
 * its own.
 */
using UnityEngine;

public class ResurrectScript : MonoBehaviour
{

}
