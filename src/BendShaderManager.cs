/*
 * Bends the world through shader floats: coroutines tick every 0.05 s and push _XBend and _YBend
 * to every material in bendyMats, easing each value toward random targets chosen by the player's
 * distance along the track. The Y bend also drives the third-person camera's field of view and
 * distance. In the last 200 units the bends flatten out. The floats are zeroed on quit so the
 * materials don't keep a bend.
 */
using System.Collections;
using UnityEngine;

public class BendShaderManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one returned.
    /// </summary>
    public static BendShaderManager instance;
    public Material[] bendyMats;

    /// <summary>
    /// The actual values are what gets pushed to the materials, while start and target are the ends
    /// of the current lerp. The Y start time also times the field-of-view lerp.
    /// </summary>
    private float actualX, actualY, startX, startY, targetX, targetY;
    private float startTimeX, startTimeY;
	
	// Field of View for the Camera
	private float actualFieldOfView, targetFieldOfView, startFieldOfView;
    /// <summary>
    /// Baseline field of view. A targetY of 0.002 gives Pow(0.002*1000-2, 1.4) = 0, so the view
    /// returns to exactly 100.
    /// </summary>
    private float defaultFieldOfView = 100;	

    PlayerController player;

    float cameraDistance;
    Transform camTransform;

    void Awake()
    {
        instance = this;
    }

    public void Start()
    {
    }
    /// <summary>
    /// LerpTheY reads camTransform and cameraDistance in third person, so this has to be called
    /// before that branch runs.
    /// </summary>
    public void SetCameraDistance(float dist)
    {
        cameraDistance = dist;
        camTransform = Camera.main.transform;
    }
    void UpdateNotUsed()
    {
        foreach (Material mat in bendyMats)
        {
            mat.SetFloat("_XBend", actualX);
            mat.SetFloat("_YBend", actualY);

            actualX = Mathf.Lerp(startX, targetX, (Time.time - startTimeX)*0.1f );
            if (Mathf.Abs(targetX - actualX) < 0.00001f)
            {
                if (targetX > 0)
                {
                    targetX = Random.Range(-0.01f, 0f);
                }
                else
                {
                    targetX = Random.Range(0f, 0.01f);
                }
                startTimeX = Time.time;
                startX = actualX;
            }

            actualY = Mathf.Lerp(startY, targetY, (Time.time - startTimeY) * 0.1f);
            if (Mathf.Abs(targetY - actualY) < 0.000001f)
            {
                targetY = Random.Range(0.002f, 0.01f);
                Debug.LogError("Target reached, new TargetY = " + targetY);
                startTimeY = Time.time;
                startY = actualY;
            }
        }
    }

    /// <summary>
    /// Eases the Y bend and field of view together on one timer, choosing a new target band
    /// whenever the current target is reached.
    /// </summary>
    IEnumerator LerpTheY()
    {
        float shiftAmount = 0.1f;
        bool homeStretch = false;
        while (true)
        {
            foreach (Material mat in bendyMats)
            {
                // The break only leaves the material loop, so the outer loop still waits and tries
                // again on the next tick.
                if(GameHud.GetInstance!=null && GameHud.GetInstance.inMainMenu)
                {
                    break;
                }
				
				if(player!=null && (player.Distance < 1f || player.dying))
                {
                    break;
                }

                mat.SetFloat("_YBend", actualY);
				
				if(player.isThirdPerson)
				{
					Camera.main.fieldOfView = actualFieldOfView;
					
					Vector3 temp = camTransform.localPosition;
					// The camera pulls back 0.04 units per degree above default. For example, a
					// field of view of 110 adds 0.4, minus any boost distance.
					temp.z = cameraDistance + (actualFieldOfView - defaultFieldOfView) * 0.04f - player.boostCamDistance;
					camTransform.localPosition = temp;
				}
                
				 // t is elapsed time times shiftAmount, so a lerp lasts 10 s at 0.1 or 4 s at
				 // 0.25. Lerp clamps t to 1, which lets actualY land exactly on the target.
				 actualY = Mathf.Lerp(startY, targetY, (Time.time - startTimeY) * shiftAmount);
				 actualFieldOfView = Mathf.Lerp(startFieldOfView, targetFieldOfView, (Time.time - startTimeY) * shiftAmount);
				
                // Runs once per coroutine, 200 units before trackLength, and flattens the bend to
                // 0.002 at the faster rate.
                if (!homeStretch && player.Distance > (player.trackLength - 200) )
                {
                    homeStretch = true;
                    targetY = 0.002f;
                    shiftAmount = 0.25f;
                    startTimeY = Time.time;
                    startY = actualY;
					
					targetFieldOfView = defaultFieldOfView + Mathf.Pow(targetY * 1000 - 2,1.4f);
					startFieldOfView = actualFieldOfView;
                }

                // The distance bands are: under 200, a fixed 0.004 (field of view about 102.6);
                // under 800, a random 0.004 to 0.008; otherwise 0.006 to 0.012. In the home
                // stretch no band matches, so the lerp restarts at the same target.
                if ((Mathf.Abs(targetY - actualY) < 0.000001f))
                {
                    if (player != null && player.Distance < 200)
                    {
                        targetY = 0.004f;
                        shiftAmount = 0.25f;
                    }
                    else if (player != null && player.Distance < 800)
                    {

                        targetY = Random.Range(0.004f, 0.008f);
                        shiftAmount = 0.1f;
                    }
                    else if (player != null && player.Distance < (player.trackLength - 200) )
                    {
                        targetY = Random.Range(0.006f, 0.012f);
                        shiftAmount = 0.1f;
                    }
					
					targetFieldOfView = defaultFieldOfView + Mathf.Pow(targetY * 1000 - 2,1.4f);
					startFieldOfView = actualFieldOfView;
					
                    startTimeY = Time.time;
                    startY = actualY;
                }
            }

            yield return new WaitForSeconds(0.05f);
        }
    }
	


    /// <summary>
    /// Sways side to side by flipping the sign of the X target each time it is reached.
    /// </summary>
    IEnumerator LerpTheX()
    {
        float shiftAmount = 0.1f;
        bool homeStretch = false;
        while (true)
        {
            foreach (Material mat in bendyMats)
            {
                if (GameHud.GetInstance != null && GameHud.GetInstance.inMainMenu)
                {
                    break;
                }

                if (player != null && (player.Distance < 1f || player.dying))
                {
                    break;
                }

                mat.SetFloat("_XBend", actualX);

                if (!homeStretch && player.Distance > (player.trackLength - 200))
                {
                    homeStretch = true;
                    targetX = 0.0f;
                    shiftAmount = 0.25f;
                    startTimeX = Time.time;
                    startX = actualX;
                }
                else
                {
                     shiftAmount = 0.1f;
                }

                actualX = Mathf.Lerp(startX, targetX, (Time.time - startTimeX) * shiftAmount);

                // The tolerance is coarser than the Y check's 0.000001.
                if (Mathf.Abs(targetX - actualX) < 0.00001f)
                {
                    if (targetX > 0)
                    {
                        targetX = Random.Range(-0.006f, 0.0f);
                    }
                    else
                    {
                        targetX = Random.Range(0f, 0.006f);
                    }

                    // Past the home stretch threshold, the random pick is replaced with zero so
                    // that X stays flat.
                    if(player != null && player.Distance > (player.trackLength - 200) )
                    {
                        targetX = 0f;
                    }
                    startTimeX = Time.time;
                    startX = actualX;
                }
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Clears both bends on every listed material.
    /// </summary>
    void OnApplicationQuit()
    {
        foreach (Material mat in bendyMats)
        {
            mat.SetFloat("_XBend", 0);
            mat.SetFloat("_YBend", 0);
        }
    }
}
