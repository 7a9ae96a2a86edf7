/*
 * A board feedback effect that any caller can reach through the static instance set in Start. It
 * has three effects: a rotation shake, an upward punch and a scale pop on the holders. All three
 * share the isShakeing flag, so only one runs at a time. resetShake clears the flag once the
 * effect's time is up and puts the shaken objects back where Start found them.
 */
using UnityEngine;
using System.Collections;

public class ShakeEffect : MonoBehaviour
{

    public GameObject[] shakeableObj;
    public GameObject[] holder;

    private UISlicedSprite[] shakeableObjSprites;
    /// <summary>
    /// These are world positions of shakeableObj, not of holder, taken once in Start.
    /// </summary>
    private Vector3[] originalHolderPositions;

    public static ShakeEffect instance;

    public bool isShakeing = false;

    public void Start()
    {
        instance = this;

        shakeableObjSprites = new UISlicedSprite[shakeableObj.Length];
        originalHolderPositions = new Vector3[shakeableObj.Length];
        for (int i = 0; i < shakeableObj.Length; i++)
        {
            shakeableObjSprites[i] = shakeableObj[i].GetComponentInChildren<UISlicedSprite>();
            originalHolderPositions[i] = shakeableObj[i].transform.position;
        }
    }

    public void OnShake(float shakeTime = 0.7f)
    {
        // A call made while an effect is running is ignored.
        if (isShakeing == false)
        {
            var timeOut = shakeTime;
            isShakeing = true;
            StartCoroutine((resetShake(timeOut, Color.red)));
            // iTween.Stop() with no arguments stops every iTween in the scene, not just these
            // objects.
            iTween.Stop();
            foreach (GameObject holder in shakeableObj)
            {
                // Rotation is reset first so each shake starts from no rotation.
                holder.transform.localRotation = Quaternion.identity;
                // Each object gets its own random z amplitude between 1.5 and 3 degrees.
                iTween.ShakeRotation(holder, new Vector3(0f, 0f, UnityEngine.Random.Range((float)1.5, (float)3.0)), timeOut);
            }
            
        }        
    }

    public void OnShakeOk()
    {
        if (isShakeing == false)
        {
            isShakeing = true;
            StartCoroutine((resetShake(0.5f, Color.green)));
            iTween.Stop();
            foreach (GameObject holder in shakeableObj)
            {
                var current = holder.transform.localPosition;
                current.x = 0;
                current.y = 0;
                // Moves each object 0.1 units up and back over half a second.
                iTween.PunchPosition(holder, new Vector3(0f, 0.1f, 0f), 0.5f);
            }

        }
    }

    public void OnShakeShuffle()
    {
        if (isShakeing == false)
        {
            isShakeing = true;
            StartCoroutine((resetShake(0.2f, Color.white)));
            iTween.Stop();
            // This loop uses the holder array, not shakeableObj, and scales each one from 1.15
            // back to its current scale.
            foreach (GameObject holder in holder)
            {
                iTween.ScaleFrom(holder, new Vector3(1.15f, 1.15f, 1.15f), 0.2f);
            }
        }
    }

    internal IEnumerator resetShake(float time, Color tileColor)
    {
        var startTime = Time.time;
        // The wait is measured with Time.time, so it lasts longer when time is scaled down.
        while (Time.time < startTime + time)
        {
            yield return new WaitForEndOfFrame();
        }
        isShakeing = false;
        for (int i = 0; i < shakeableObj.Length; i++)
        {
            // Only world position is restored; rotation and scale are left as the tweens end them.
            shakeableObj[i].transform.position = originalHolderPositions[i];
        }
    }
}
