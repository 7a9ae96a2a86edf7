/*
 * Empty Unity component; it declares no fields or behaviour of its own.
 */
using UnityEngine;
using P31RestKit;

public class CollectionItemList : MonoBehaviour
{
}
