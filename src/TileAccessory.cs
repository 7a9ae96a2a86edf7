/*
 * Shows and hides a pooled tile accessory: SetIsInPool switches its renderers, particle objects,
 * emission and looping environment sound together, and Awake leaves it hidden. When a light bridge
 * or sound exists, Start schedules callbacks every 0.2 seconds. One cycles the bridge texture
 * through four quadrants; the other shows the bridge from the player's shadow flags and pauses or
 * resumes the sound with game pause or player death. Awake must run before pooling calls because
 * it caches the renderers and particles they toggle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TileAccessory : MonoBehaviour {

    public Tile.TileType goesOnTileType;
    [HideInInspector]
    public bool physicsObjects;     //Are there physics Objects on this tile (not tile pieces but the obstacles and pieces thereof)

    public Collider slideCollider;
    public List<Vector3> possiblePlacements;
    public bool fadeOn;

    [HideInInspector]
    public List<Rigidbody> rigidBodies;
    [HideInInspector]
    public List<Collider> colliders;
    [HideInInspector]
    public List<Material> myMaterials;

    [HideInInspector]
    public FatGuyScript myCharacter;
    private Renderer[] myRenderers;

    private ParticleEmitter[] particleEmitters;
    private ParticleSystem[] particleSystems;
    private AudioSource environmentSound;
    public int numberToPool = 3;
    private bool isInPool = true;

    public bool allowRings = true;

    public Transform[] carTopPositions;

    public FatGuyScript fatGuy;

    private PlayerController player;

    public Renderer lightBridge;
    List<Material> shadowMats;
    int currShadowMat;
    int colorIndex;
    public List<MeshColorizer> meshColorizers = new List<MeshColorizer>();

    int[] colors = { (int)ColorCode.RED, (int)ColorCode.YELLOW, (int)ColorCode.BLUE, (int)ColorCode.ORANGE, (int)ColorCode.GREEN, (int)ColorCode.PURPLE };

    void Awake() {
        // cache to avoid GetComponentInChildren call spikes
        if( myRenderers == null || myRenderers.Length == 0 ) {
            myRenderers = GetComponentsInChildren<Renderer>();
        }

        // assign materials - nice to have (look up)
        if( fadeOn ) {
            // Filled only when fadeOn is set; reading Renderer.materials gives this accessory its
            // own material instances, so edits to them stay local.
            myMaterials = new List<Material>();
            foreach( Renderer myRenderer in myRenderers ) {
                foreach( Material material in myRenderer.materials ) {
                    myMaterials.Add( material );
                }
            }
        }

        // all emmitters/particle gfx are off by default
        if( particleEmitters == null || particleEmitters.Length == 0 ) {
            particleEmitters = GetComponentsInChildren<ParticleEmitter>();
        }
        if( particleSystems == null || particleSystems.Length == 0 ) {
            particleSystems = GetComponentsInChildren<ParticleSystem>();
        }

        Renderers( false );

        // discover character
        myCharacter = GetComponentInChildren<FatGuyScript>();

        // off by default
        environmentSound = GetComponent<AudioSource>();

        // Runs after environmentSound is fetched, so the sound is stopped and particle child
        // objects are deactivated until the accessory leaves the pool.
        SetIsInPool( true );
    }

    void Start() {
        if( lightBridge != null) {
            lightBridge.material =  Resources.Load( "ShadowBridge/rainbowRoad" ) as Material;
            lightBridge.enabled = false;
            // Runs even while pooled, but only advances when the bridge renderer is enabled.
            InvokeRepeating( "ShadowBridge", 0.0f, 0.2f );
        }
        if( lightBridge != null || environmentSound != null ) {
            // Scheduled if either a bridge or a sound exists, so SlowUpdate null-checks each one.
            InvokeRepeating( "SlowUpdate", 0.0f, 0.2f );
        }
    }

    private void ShadowBridge() {
        if( lightBridge.enabled ) {
            // The counter only grows; its value modulo 4 picks the offset, e.g. 5 % 4 = 1 gives
            // (0, 0.5).
            currShadowMat++;

            if( currShadowMat % 4 == 0) {
                lightBridge.material.mainTextureOffset = new Vector2( 0.0f, 0.0f );
            }
            if( currShadowMat % 4 == 1) {
                lightBridge.material.mainTextureOffset = new Vector2( 0.0f, 0.5f );
            }
            if( currShadowMat % 4 == 2) {
                lightBridge.material.mainTextureOffset = new Vector2( 0.5f, 0.0f );
            }
            if (currShadowMat % 4 == 3) {
                lightBridge.material.mainTextureOffset = new Vector2( 0.5f, 0.5f );
            }
        }
    }

    // main class for pooling accessories
    public void SetIsInPool (bool b) {
        // Leaving the pool refreshes colourizers, then shows renderers, starts sound and emission,
        // and reactivates particle objects.
        if (!b) {
            foreach (MeshColorizer meshColorize in meshColorizers) {
                meshColorize.UpdateColor();
            }
            Renderers( true );
            foreach (ParticleSystem ps in particleSystems) {
                ps.gameObject.active = true;
            }
        }
        else{
            Renderers( false );
            foreach (ParticleSystem ps in particleSystems) {
                ps.gameObject.active = false;
            }

        }
        isInPool = b;
    }

    // publicly available isInPool
    public bool GetIsInPool() {
        return isInPool;
    }

    void Renderers (bool enabled) {

        // for FatGuys that have not be resurrected or forget how to start
        if( player == null ) {
            // Fetched here because Awake reaches this before any Start, and SlowUpdate later reads
            // player.
            player = PlayerController.GetInstance;
        }

        if( enabled && environmentSound != null ) {
            // Scales the two sound settings by three, e.g. 0.2 and 0.5 give 0.3; AudioSource
            // clamps the result to 0–1.
            environmentSound.volume = SoundManager.GetInstance.GetSoundVol() * 3f * SoundManager.GetInstance.GetVolumeByType(SoundManager.SoundType.Environment);
            environmentSound.Play();
            
        }
        if( !enabled && environmentSound != null ) {
            environmentSound.Stop();
        }

        foreach (Renderer rend in myRenderers) {
            rend.enabled = enabled;
        }

        // i'll bet this is costing us performance
        foreach (ParticleEmitter pe in particleEmitters) {
            pe.emit = enabled;
            // Clears existing particles on both show and hide.
            pe.ClearParticles();
        }

        foreach (ParticleSystem ps in particleSystems) {
            ps.enableEmission = enabled;
        }

        // shadow bridge needs to be toggled at day/night transitions
        if (lightBridge != null) {
            // Hidden on every call; SlowUpdate turns it back on within 0.2 seconds from the
            // player's shadow flags.
            lightBridge.enabled = false;
        }
    }

    // called 5 times a second
    private void SlowUpdate() {
        if( lightBridge != null && player.shadowing ) {
            // Visible only while the player is shadowing and showShadowBridge is set.
            lightBridge.enabled = player.showShadowBridge;
        }
        else if( lightBridge != null ) {
            lightBridge.enabled = false;
        }
        
        // sometimes the generic one isn't paused when it should
        if( !myRenderers[0].enabled || environmentSound == null ) {
            // The first renderer's state is taken as the accessory's visibility, so hidden
            // accessories leave their sound alone; at least one renderer is required.
            return;
        }
        if( PauseHandler.GetInstance.IsPaused || PlayerController.GetInstance.isPlayingDeath || PlayerController.GetInstance.dead ) {
            // Pausing rather than stopping lets playback resume from the same point.
            environmentSound.Pause();
        }
        else if( !environmentSound.isPlaying ) {
            environmentSound.Play();
        }
    }
}
