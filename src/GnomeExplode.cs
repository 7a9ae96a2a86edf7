/*
 * Makes a gnome cheer and hop as the player nears and burst into particles when the player hits
 * it. SlowUpdate polls ten times a second and calls PlayCheerSound once per approach;
 * checkedForSound stays set until SoundCheckTimer sees the player at least 20 units away. A player
 * collision knocks the gnome back and sets hitByPlayer for half a second in WaitToExplode. The
 * gnome then hides its mesh and plays its particles, and KillParticles clears triggered when they
 * finish. Gnomes struck by a gnome still inside that window are counted too.
 */
using UnityEngine;
using System.Collections;

public class GnomeExplode : MonoBehaviour
{
    public ParticleSystem paritcleEffect;	//particle effect of exploding gnome
    MeshRenderer myRenderer;
    Rigidbody myRigidbody;
    public AudioClip gnomeSmashSound;
    public AudioClip gnomeCheerSound;
    /// <summary>
    /// True only during the 0.5 s between impact and explosion. Sibling gnomes read it to mute
    /// their cheer and to count chain hits.
    /// </summary>
    public bool hitByPlayer;
    bool checkedForSound;
    bool triggered;

    GnomeHop gnomeHopScript;

    /// <summary>
    /// Stops this gnome from adding to hitGnomes more than once. It is cleared when the gnome
    /// cheers again.
    /// </summary>
    bool countedForAchievement;

    void Awake()
    {
        myRenderer = this.GetComponent<MeshRenderer>();
        myRigidbody = this.GetComponent<Rigidbody>();

        gnomeHopScript = GetComponent<GnomeHop>();

        InvokeRepeating("SlowUpdate", .1f, .1f);
    }


    void SlowUpdate()
    {
        if (myRenderer.enabled)
        {
            // Beyond 20 units nothing happens, and checkedForSound is left untouched.
            if (Vector3.Distance(PlayerController.GetInstance.transform.position, transform.position) > 20f)
            {
                return;
            }

            Vector3 playerDirection = PlayerController.GetInstance.moveDirection;
            // The axis comes from moveDirection: x when its x is ±1, z otherwise. Example, moving
            // +x from x=100: a gnome at x=115 passes, since 120 > 115.
            if (Mathf.Abs(playerDirection.x) == 1)
            {

                if (PlayerController.GetInstance.transform.position.x * playerDirection.x + 20 > transform.position.x * playerDirection.x)
                {
                    if (!checkedForSound)
                    {
                        checkedForSound = true;

                        //If player's position + 20 > the gnome's position in the player's moving direction
                        PlayCheerSound();
                    }
                }
            }
            else
            {
                if (PlayerController.GetInstance.transform.position.z * playerDirection.z + 20 > transform.position.z * playerDirection.z)
                {
                    if (!checkedForSound)
                    {
                        checkedForSound = true;

                        //If player's position + 20 > the gnome's position in the player's moving direction
                        PlayCheerSound();
                    }
                }
            }
        }
        else
        {
            // A hidden gnome has exploded, so any hopping is stopped.
            if (gnomeHopScript._enabled)
            {
                gnomeHopScript.StopHopping();
            }
        }
    }

    void PlayCheerSound()
    {
        countedForAchievement = false;
        gnomeHopScript.StartHopping();

        // The list includes this gnome. If any gnome under the same parent is mid-hit, the cheer
        // is skipped, but the hopping started above keeps running.
        GnomeExplode[] gnomes = transform.parent.GetComponentsInChildren<GnomeExplode>();
        foreach (GnomeExplode gnome in gnomes)
        {
            if (gnome.hitByPlayer)
            {
                return;
            }
        }

        // Checked so that several gnomes approached together don't stack the same clip.
        if (!SoundManager.GetInstance.IsPlaying(gnomeCheerSound))
        {
            SoundManager.GetInstance.PlaySoundNoSource(gnomeCheerSound, SoundManager.GetInstance.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0);
        }
        StartCoroutine("SoundCheckTimer");
    }


    IEnumerator SoundCheckTimer()
    {
        checkedForSound = true;

        while (Vector3.Distance(PlayerController.GetInstance.transform.position, transform.position) < 20f)
        {
            yield return new WaitForSeconds(.1f);
        }

        checkedForSound = false;
    }

    void OnCollisionEnter(Collision hit)
    {
        gnomeHopScript.StopHopping();
        if (hit.gameObject.CompareTag("Player"))
        {
            // triggered and the isPlaying check block a second hit until KillParticles finishes.
            if (!paritcleEffect.isPlaying && myRenderer.enabled && !triggered)
            {
                if (!countedForAchievement)
                {
                    countedForAchievement = true;
                    PlayerController.GetInstance.hitGnomes += 1;    //getting this here works for the bell too, since that collision calls it.
                }
                triggered = true;
                paritcleEffect.gameObject.SetActiveRecursively(true);
                //Knock gnome back
                Vector3 forceVector = hit.contacts[0].normal * 130f;
                forceVector.y += 50f;

                myRigidbody.AddForce(forceVector);

                StartCoroutine(WaitToExplode());
            }
        }//Extra stuff for when the player's trail collides with a gnome. Not actually expecting any player collisions.
        else if (hit.gameObject.CompareTag("Gnome") && !countedForAchievement)
        {
            if (hit.gameObject.GetComponent<GnomeExplode>().hitByPlayer)
            {
                countedForAchievement = true;
                PlayerController.GetInstance.hitGnomes += 1;
            }
        }
    }

    IEnumerator WaitToExplode()
    {
        hitByPlayer = true;

        yield return new WaitForSeconds(.5f);

        hitByPlayer = false;

        myRenderer.enabled = false;
        paritcleEffect.Play();

        StartCoroutine(KillParticles());

        SoundManager.GetInstance.PlaySoundNoSource(gnomeSmashSound, SoundManager.GetInstance.GetSoundVol(), SoundManager.SoundType.GameSounds, 1f, 0);
    }

    IEnumerator KillParticles()
    {
        while (paritcleEffect != null && paritcleEffect.isPlaying)
        {
            yield return new WaitForSeconds(0.1f);
        }
        paritcleEffect.gameObject.SetActiveRecursively(false);
        triggered = false;
    }
}
