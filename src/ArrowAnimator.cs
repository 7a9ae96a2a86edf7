/*
 * Steps six sprite animations in lockstep on a fixed timer, so all the arrows change frame
 * together. Start schedules Flash, and Flash advances each arrow by one step.
 */
using UnityEngine;

public class ArrowAnimator : MonoBehaviour
{

    public UIManualSpriteAnimation leftArrow1;

    public UIManualSpriteAnimation leftArrow2;

    public UIManualSpriteAnimation leftArrow3;

    public UIManualSpriteAnimation rightArrow1;

    public UIManualSpriteAnimation rightArrow2;

    public UIManualSpriteAnimation rightArrow3;

    public float rate = 0.15f;

    void Start()
    {
        // The first Flash runs after one rate interval and then repeats every rate seconds, so
        // 0.15 gives about 6.7 steps a second. The string must match the method name.
        InvokeRepeating("Flash", this.rate, this.rate);
    }

    /// <summary>
    /// Advances every arrow animation by one step.
    /// </summary>
    void Flash()
    {
        this.leftArrow1.Step();
        this.leftArrow2.Step();
        this.leftArrow3.Step();
        this.rightArrow1.Step();
        this.rightArrow2.Step();
        this.rightArrow3.Step();
    }
}
