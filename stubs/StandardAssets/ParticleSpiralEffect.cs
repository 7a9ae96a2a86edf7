// Stand-in for Unity's standard-assets ParticleSpiralEffect script: the game only holds a reference to one.
using UnityEngine;

public class ParticleSpiralEffect : MonoBehaviour
{
}
