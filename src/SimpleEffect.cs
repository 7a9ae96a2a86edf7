/*
 * Serializable data for one effect: its id, name, duration and particle objects.
 */
using UnityEngine;

[System.Serializable]
public class SimpleEffect
{
    public EffectId id;
    public string name = string.Empty;
    public float EffectDuration;
    public GameObject[] effectParticles;
}
