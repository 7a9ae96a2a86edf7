/*
 * Drives a bystander that idles and, when active and the player comes within 7 units horizontally,
 * plays a startled clip with a random bark sound. Enable switches the active state and its
 * colliders, Renderers switches visibility, and the idle clip is restarted through ResetAnimation.
 * Rooftop and manhole types use the roof clip names, and manhole legs are squashed after animation
 * every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class FatGuyScript : MonoBehaviour
{
	public FatGuyScript.FatGuyType myType;
	private bool _active;
	/// <summary>
	/// Set to true once idle has been restarted, which stops Update from restarting it every frame;
	/// PlayAnimation clears it.
	/// </summary>
	private bool reset;
	
	/// <summary>
	/// The earliest time another bark may play.
	/// </summary>
	private float soundTimer;
	
	private Animation _animation;
	private Renderer[] myRenderers;

	//these joints can be scaled to zero so that the feet don't go through the manhole cover
	public Transform leftLegJoint;
	public Transform rightLegJoint;

    public Collider myCollider;
    public Collider manholeCollider;

    PlayerController player;
	
	List<AudioClip> barkSounds;

	public bool oneAnimationOnly;

    // Use this for initialization
    void Awake()
    {
        _animation = GetComponent<Animation>();
        myRenderers = GetComponentsInChildren<Renderer>();
		
		barkSounds = new List<AudioClip>();
		
		// Every clip in this Resources folder becomes a candidate bark.
		Object[] barks = Resources.LoadAll("Sounds/VO/Environment/FatGuy", typeof(AudioClip));
		
		for(int i = 0; i < barks.Length; i++)
		{
			barkSounds.Add((AudioClip)barks[i]);
		}
		
		StartCoroutine(ResetAnimation());
    }

    void Start()
    {
        player = PlayerController.myInstance;
    }

    void Update()
    {
        // Reacts only when nothing is playing and the player is alive. The check also passes when
        // no collider is assigned, even if the bystander is inactive.
        if ((_active || myCollider == null) && !_animation.isPlaying && !player.isPlayingDeath && !player.dead && !player.dying)
        {
            if(PlayerDistanceCheck() && TileGenerator.GetInstance.startGame)
            {
                if(myType == FatGuyType.Rooftop || myType == FatGuyType.Manhole)
                {
                    StartCoroutine(PlayAnimation("roofStartled"));
                }
                else
                {
                    StartCoroutine(PlayAnimation("startled"));
                }
            }
            else if(!reset && !_animation.isPlaying)
            {
                StartCoroutine(ResetAnimation());
            }
        }
    }

    void LateUpdate()
    {
        if (myType == FatGuyType.Manhole)
        {
			// LateUpdate runs after the animation pose is applied, so the zero scale overrides the
			// animated legs every frame.
			leftLegJoint.localScale = rightLegJoint.localScale = Vector3.zero; 
        }
    }

    private bool PlayerDistanceCheck()
    {
        if(oneAnimationOnly)
        {
            return false;
        }
        // The distance uses only x and z, so a bystander on a rooftop above the player still
        // triggers.
        if(Vector2.Distance(new Vector2(player.transform.position.x, player.transform.position.z), new Vector2(transform.position.x, transform.position.z)) < 7f)
        {
            return true;
        }

        return false;
    }

    private IEnumerator PlayAnimation(string clip)
    {
		if(!_active)
			yield break;
		
		if(GetComponent<AudioSource>())
		{
			if(Time.time > soundTimer)
			{
				GetComponent<AudioSource>().volume = SoundManager.GetInstance.GetSoundVol() * SoundManager.GetInstance.GetVolumeByType(SoundManager.SoundType.Environment);
				GetComponent<AudioSource>().clip = barkSounds[Random.Range(0,barkSounds.Count)];
				
				GetComponent<AudioSource>().Play();
			}			
			// Pushed forward on every startle, even a silent one, so a bark needs two seconds with
			// no startle at all.
			soundTimer = Time.time + 2f;
		}
		
        reset = false;
        _animation.CrossFade(clip);
        yield return new WaitForSeconds(_animation[clip].length);
    }

    public IEnumerator ResetAnimation()
    {
        if(_animation == null)
        {
            yield break;
        }
        // Plays the default clip. PlayerDistanceCheck returns false for this mode, so the
        // bystander never startles.
        if (oneAnimationOnly)
        {
            _animation.Play();
        }
        else if (myType == FatGuyType.Rooftop || myType == FatGuyType.Manhole)
        {
            _animation.Play("roofTopIdle");
        }
        else
        {
            _animation.Play("idle");
        }
        
        reset = true;
    }


    /// <summary>
    /// Turning on enables the bystander's own collider and disables the manhole's collider, and the
    /// reverse when turning off; both only happen when myCollider is set.
    /// </summary>
    public void Enable(bool turnOn)
    {
        if(myCollider != null)
        {
            myCollider.enabled = turnOn;
            if(manholeCollider != null)
            {
                manholeCollider.enabled = !turnOn;
            }
        }

        _active = turnOn;
        StartCoroutine(ResetAnimation());
    }
    
	public void Renderers(bool enabled)
	{
		// Fetches the renderers lazily in case this is called before Awake.
		if(myRenderers == null)
		{
			myRenderers = GetComponentsInChildren<Renderer>();
		}
		
		foreach(Renderer r in myRenderers)
		{
			r.enabled = enabled;
		}
	}

	public enum FatGuyType
	{
		Backyard,
		Rooftop,
		Manhole,
		Truck,
		Alley
	}
}
