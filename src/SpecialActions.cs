/*
 * Holds scene references to GameMain and UIHandler and exposes the most recently awakened instance
 * through a static field.
 */
using UnityEngine;

public class SpecialActions : MonoBehaviour
{
    public GameMain game;
    public UIHandler UIHandler;

    public static SpecialActions instance;

    public void Awake()
    {
        instance = this;
    }
}
