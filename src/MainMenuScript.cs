/*
 * Empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;


using BrisaTorUnity;
using FLU;

public class MainMenuScript : MonoBehaviour
{

}
