/*
 * Plays a half-volume landing sound and starts the player's snow particles when IntroLandSound is
 * invoked, ignoring repeats for one second.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimationEvents : MonoBehaviour
{
    public AudioClip landSound;

    PlayerController player;
    SoundManager soundManager;

    bool playingIntroSound;

    // Use this for initialization
    void Start()
    {
        player = PlayerController.GetInstance;
        soundManager = SoundManager.GetInstance;
        playingIntroSound = false;
    }

    //Intro
    void IntroLandSound()
    {
        // Repeat calls are dropped until DisableIntroBool clears the flag one scaled second later.
        if (playingIntroSound)
            return;

        playingIntroSound = true;
        soundManager.PlaySoundNoSource(landSound, soundManager.GetSoundVol() * .5f, SoundManager.SoundType.GameSounds, 1f);
        player.snowConstantParticles.Play();
        StartCoroutine(DisableIntroBool());
    }

    IEnumerator DisableIntroBool ()
    {
        yield return new WaitForSeconds(1f);
        playingIntroSound = false;
    }
}
