/*
 * Empty Unity component; it declares no fields or behaviour of its own.
 */
using UnityEngine;
using PlayerPrefs = KeychainPrefs;


public class CollectionManager : MonoBehaviour
{
}
