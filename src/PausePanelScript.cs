/*
 * Empty MonoBehaviour component declaring no fields or methods.
 */
using UnityEngine;

public class PausePanelScript : MonoBehaviour
{

}
