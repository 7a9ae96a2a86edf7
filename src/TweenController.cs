/*
 * Runs time-based interpolations as coroutines on one shared component, reached through the static
 * Instance set in Awake. Most public Tween and Shake methods only start a coroutine; the coroutine
 * captures the start value, and each frame sets the target to a lerp with T equal to elapsed time
 * over duration. After the duration it writes the exact end value. Because all the coroutines
 * belong to this component, StopAll cancels every running tween at once, and several tweens on the
 * same object all write to it in the same frame.
 */
using UnityEngine;
using System.Collections;
using System;

public class TweenController : MonoBehaviour 
{
    /// <summary>
    /// Overwritten by each Awake, so the last instance to wake is the one callers use.
    /// </summary>
    public static TweenController Instance;
	// Use this for initialization
	void Awake () 
    {
        Instance = this;
	}

    public void TweenLabelToValue(UILabel label, int baseVal, int finalVal, float tweenTime, string suffixVal = "")
    {
        // Returns at once; the label changes over the following frames.
        StartCoroutine(LerpLabelToValue(label, baseVal, finalVal, tweenTime, suffixVal));
    }

    private IEnumerator LerpLabelToValue(UILabel label, int baseVal, int finalVal, float tweenTime, string suffixVal)
    {
        if(label != null)
        {
            float tweenStartTime = Time.time;
            // With a tweenTime of 0 or less the loop never runs, so there is no division by zero
            // and the label jumps straight to the final value.
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                // The cast truncates toward zero. Example: 0 to 100 over 2 seconds shows 25 at 0.5
                // s and 65 at 1.3 s.
                label.text = (int)(Mathf.Lerp((float)baseVal, (float)finalVal, T)) + suffixVal;
                yield return null;
            }
            // The last frame inside the loop stops short of the end, so the exact final value is
            // written here.
            label.text = (finalVal) + suffixVal;
        }
    }

    public void TweenSliderToValue(UISlider slider, float val, float tweenTime)
    {
        StartCoroutine(LerpSliderToValue(slider, val, tweenTime));
    }

    private IEnumerator LerpSliderToValue(UISlider slider, float val, float tweenTime)
    {
        if(slider != null)
        {
            float tweenStartTime = Time.time;
            // Starts from the slider's current value, so a tween begun mid-way continues from
            // wherever the slider is.
            float baseVal = slider.sliderValue;
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                slider.sliderValue = Mathf.Lerp(baseVal, val, T);
                yield return null;
            }
            slider.sliderValue = val;
        }
    }

    public void ShakeTransformRot(Transform trans, Vector3 rotVects, float rotSpeed, float T)
    {
        StartCoroutine(LerpTransformRot(trans, rotVects, rotSpeed, T));
    }

    /// <summary>
    /// Swings between the base rotation plus and minus rotVects (Euler degrees); each leg lasts the
    /// angle to cover divided by rotSpeed in degrees per second. Each leg runs as a separate
    /// LerpTransToRot coroutine, and this coroutine waits out that leg's duration before starting
    /// the next.
    /// </summary>
    public IEnumerator LerpTransformRot(Transform trans, Vector3 rotVects, float rotSpeed, float lerpTime)
    {
        float shakeStartTime = Time.time;
        Quaternion baseRotation = trans.rotation;
        int dir = 1;
        Quaternion leftRot = baseRotation * Quaternion.Euler(rotVects);
        Quaternion rightRot = baseRotation * Quaternion.Euler(-rotVects);
        Quaternion targetQuat = Quaternion.identity;
        float tweenTime = 0;
        float distance = 0;
        // lerpTime is checked only between legs, so shaking can run past it by up to one leg.
        while(shakeStartTime + lerpTime > Time.time)
        {
            targetQuat = (dir == 1) ? leftRot : rightRot;
            tweenTime = 0;
            // Measured from the current rotation, so the first leg covers one amplitude and later
            // legs cover two. Example: rotVects (0,0,10) and rotSpeed 100 give a first leg of 10°
            // taking 0.1 s and a next leg of 20° taking 0.2 s.
            distance = Quaternion.Angle(trans.rotation,targetQuat);
            tweenTime = distance / rotSpeed;

            TweenTransToRot(trans,targetQuat,tweenTime);
            dir *= -1;

            yield return new WaitForSeconds(tweenTime);
        }

        targetQuat = (dir == 1) ? leftRot : rightRot;
        tweenTime = 0;
        // The return leg's duration uses the angle between the base and one swing target, which is
        // one amplitude, rather than the actual current offset.
        distance = Quaternion.Angle(baseRotation,targetQuat);
        tweenTime = distance / rotSpeed;

        TweenTransToRot(trans,baseRotation,tweenTime);
        yield return new WaitForSeconds(tweenTime);

        // Snapping after the wait removes any offset the leg tweens leave behind.
        trans.rotation = baseRotation;
    }

    public void ShakeTransformPos(Transform trans, Vector3 posVects, float shakeSpeed, float T)
    {
        StartCoroutine(LerpTransformPos(trans, posVects, shakeSpeed, T));
    }

    public IEnumerator LerpTransformPos(Transform trans, Vector3 posVects, float shakeSpeed, float lerpTime)
    {
        yield break;
    }

    public void ShakeTransformScale(Transform trans, Vector3 scaleVects, float scaleSpeed, float T)
    {
        StartCoroutine(LerpTransformScale(trans, scaleVects, scaleSpeed, T));
    }

    public IEnumerator LerpTransformScale(Transform trans, Vector3 scaleVects, float scaleSpee, float lerpTime)
    {
        yield break;
    }

    public void TweenTextureColor(UITexture tex, Color tweenTarget, float tweenTime)
    {
        StartCoroutine(LerpToNewColor(tex, tweenTarget, tweenTime));
    }

    private IEnumerator LerpToNewColor(UITexture tex, Color tweenTarget, float tweenTime)
    {
        if(tex != null)
        {
            float tweenStartTime = Time.time;
            Color startColor = tex.color;
            Color endColor = tweenTarget;

            // When the colours already match, the coroutine still waits out tweenTime before
            // writing the end colour.
            bool shouldTween = startColor != endColor;

            while (tweenStartTime + tweenTime > Time.time)
            {
                if(shouldTween)
                {
                    float T = (Time.time - tweenStartTime) / tweenTime;
                    tex.color = Color.Lerp(startColor, endColor, T);
                    tex.Update();
                }
                yield return null;
            }
            tex.color = endColor;
        }
    }

    public void TweenToNewImage(UITexture tex, Texture2D tweenTarget, float tweenTime)
    {
        StartCoroutine(LerpToNewImage(tex, tweenTarget, tweenTime));
    }

    private IEnumerator LerpToNewImage(UITexture tex, Texture2D tweenTarget, float tweenTime)
    {
        if(tex != null && tweenTarget != null)
        {
            float tweenStartTime = Time.time;
            Texture2D startTex = (Texture2D)tex.mainTexture;
            Texture2D endTex = tweenTarget;
            Texture2D lerpTex = null;

            bool shouldTween = startTex != endTex;

            while (tweenStartTime + tweenTime > Time.time)
            {
                if(shouldTween)
                {
                    float T = (Time.time - tweenStartTime) / tweenTime;
                    // Each frame builds a fresh blended texture and destroys the previous frame's
                    // one, so at most one intermediate texture is kept at a time.
                    Texture2D prevTex = lerpTex;
                    lerpTex = LerpTexture(startTex, endTex ,T);
                    tex.mainTexture = lerpTex;
                    tex.Update();
                    if (prevTex != null)
                    {
                        Destroy(prevTex);
                    }
                }
                yield return null;
            }
            // The real target is assigned before the last blend is destroyed, so the widget does
            // not keep referencing that blend.
            tex.mainTexture = endTex;
            if (lerpTex != null)
            {
                Destroy(lerpTex);
            }
        }
    }

    /// <summary>
    /// Blends two textures pixel by pixel into a new Texture2D that the caller owns and must
    /// destroy.
    /// </summary>
    public Texture2D LerpTexture(Texture2D startTex, Texture2D endTex, float T)
    {
        Color[] startCol = startTex.GetPixels();
        Color[] endCol = endTex.GetPixels();
        Color[] tempColors = new Color[startCol.Length];

        // Both pixel counts and both dimensions must match for the blend; otherwise tempColors
        // becomes the start pixels unchanged, giving a copy of the start texture.
        if(endCol.Length == startCol.Length && startTex.width == endTex.width && startTex.height == endTex.height)
        {
            for (int i = 0; i < startCol.Length; ++i)
            {
                if (i < endCol.Length && i < startCol.Length)
                {
                    Color c = Color.Lerp(startCol[i], endCol[i], T);
                    tempColors[i] = new Color(c.r,c.g,c.b,c.a);
                }
            }
        }
        else
        {
            tempColors = startCol;
        }

        // The new texture takes the start texture's size and format without mipmaps, and
        // Apply(false) uploads the pixels without building mip levels.
        Texture2D newTexture = new Texture2D(startTex.width,startTex.height, startTex.format,false);
        newTexture.SetPixels(tempColors);
        newTexture.Apply(false);
        return newTexture;
    }

    public void TweenTransToTrans(Transform trans, Transform targetTrans, float tweenTime, float delay = 0, Action onComplete = null)
    {
        // Starts three independent coroutines with the same duration and delay. onComplete is
        // attached only to the rotation tween, so it fires when that one ends. Position and
        // rotation are world-space, while scale copies the target's localScale.
        TweenTransToPos(trans,targetTrans.position,tweenTime, delay);
        TweenTransToRot(trans,targetTrans.rotation,tweenTime, delay, onComplete);
        TweenTransToScale(trans,targetTrans.localScale,tweenTime, delay);
    }

    public void TweenTransToScale(Transform trans, Vector3 targetScale, float tweenTime, float delay = 0)
    {
        StartCoroutine(LerpTransScale(trans, targetScale, tweenTime, delay));
    }
    public void StopAll()
    {
        // Stops every tween and shake started by this component, leaving objects at their current
        // intermediate values.
        StopAllCoroutines();
    }

    private IEnumerator LerpTransScale(Transform trans, Vector3 targetScale, float tweenTime, float delay)
    {
        if (trans != null)
        {
            // Start values are captured after the delay, so the tween begins from the object's
            // state when the delay ends.
            yield return new WaitForSeconds(delay);
            float tweenStartTime = Time.time;
            Vector3 baseScale = trans.localScale;
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                // A destroyed Transform compares equal to null in Unity, so writes are skipped if
                // it goes away mid-tween.
                if (trans != null)
                {
                    trans.localScale = Vector3.Lerp(baseScale, targetScale, T);
                }
                yield return null;
            }
            trans.localScale = targetScale;
        }
    }

    public void TweenTransToPos(Transform trans, Vector3 taretPos, float tweenTime, float delay = 0) 
    {
        StartCoroutine(LerpTransPos(trans, taretPos, tweenTime, delay));
    }

    public IEnumerator LerpTransPos(Transform trans, Vector3 targetPos, float tweenTime, float delay)
    {
        if (trans != null)
        {
            yield return new WaitForSeconds(delay);
            float tweenStartTime = Time.time;
            Vector3 basePos = trans.position;
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                // Unity's Lerp functions clamp T to 0..1, so a late frame cannot overshoot the
                // target.
                trans.position = Vector3.Lerp(basePos, targetPos, T);
                yield return null;
            }
            trans.position = targetPos;
        }
    }

    public void TweenTransToPosLocal(Transform trans, Vector3 taretPos, float tweenTime) 
    {
        StartCoroutine(LerpTransPosLocal(trans, taretPos, tweenTime));
    }

    private IEnumerator LerpTransPosLocal(Transform trans, Vector3 taretPos, float tweenTime)
    {
        if (trans != null)
        {
            float tweenStartTime = Time.time;
            // Local-space counterpart of LerpTransPos, with no delay parameter.
            Vector3 basePos = trans.localPosition;
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.localPosition = Vector3.Lerp(basePos, taretPos, T);
                yield return null;
            }
            trans.localPosition = taretPos;
        }
    }

    public void TweenTransToPosCurved(Transform trans, Vector3 taretPos, float tweenTime) 
    {
        StartCoroutine(LerpTransPosCurved(trans, taretPos, tweenTime));
    }

    private IEnumerator LerpTransPosCurved(Transform trans, Vector3 taretPos, float tweenTime)
    {
        if (trans != null)
        {
            float tweenStartTime = Time.time;
            Vector3 basePos = trans.position;
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.position = Vector3.Lerp(basePos, taretPos, T);
                yield return null;
            }
            trans.position = taretPos;
        }
    }

    public void TweenTransToRot(Transform trans, Quaternion rot, float T, float delay = 0, Action onComplete = null) 
    {
        StartCoroutine(LerpTransToRot(trans, rot, T, delay, onComplete));
    }

    private IEnumerator LerpTransToRot(Transform trans, Quaternion rot, float tweenTime, float delay, Action onComplete)
    {
        if (trans != null)
        {
            yield return new WaitForSeconds(delay);
            float tweenStartTime = Time.time;
            Quaternion baseRot = trans.rotation;
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.rotation = Quaternion.Lerp(baseRot, rot, T);
                yield return null;
            }
            trans.rotation = rot;
        }
        // onComplete sits outside the null check, so it still runs, with no tween at all, when
        // trans is null.
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void TweenTransToRotLocal(Transform trans, Quaternion rot, float T, float delay = 0) 
    {
        StartCoroutine(LerpTransToRotLocal(trans, rot, T, delay));
    }

    public IEnumerator LerpTransToRotLocal(Transform trans, Quaternion rot, float tweenTime, float delay)
    {
        if (trans != null)
        {
            yield return new WaitForSeconds(delay);
            float tweenStartTime = Time.time;
            // Works in parent space, unlike LerpTransToRot, which uses world rotation.
            Quaternion baseRot = trans.localRotation;
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.localRotation = Quaternion.Lerp(baseRot, rot, T);
                yield return null;
            }
            trans.localRotation = rot;

        }
    }

    public void TweenPanelAlpha(UIPanelAlpha panelAlpha, float start, float end, float tweenTime)
    {
        StartCoroutine(LerpPanelAlpha(panelAlpha, start, end, tweenTime));
    }

    private IEnumerator LerpPanelAlpha(UIPanelAlpha panelAlpha, float start, float end, float tweenTime)
    {
        // Starts from the given start value rather than the panel's current alpha, so the first
        // frame sets alpha to start.
        float tweenStartTime = Time.time;
        while (tweenStartTime + tweenTime > Time.time)
        {
            float T = (Time.time - tweenStartTime) / tweenTime;
            panelAlpha.alpha = Mathf.Lerp(start, end, T);
            yield return null;
        }
        panelAlpha.alpha = end;
    }
}
