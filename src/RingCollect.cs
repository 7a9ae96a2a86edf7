/*
 * Runs the ring pickup flow for the runner, as a single instance that other scripts reach through
 * GetInstance. While the magnet is on, VacuumRings puts nearby rings of the current and next tile
 * into `collecting`, and Update pulls them toward the player. A trigger hit moves a ring into
 * `collectingToHud`, where it flies toward `ringDest`. After RingTimeout or RingCollector sets
 * movedToHud, FinalRingCollection counts the ring and hides it. Each pickup also plays a sound
 * whose pitch rises on quick streaks and asks the player to speed up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RingCollect : MonoBehaviour
{
	
	
	[HideInInspector]
	public List<Ring> collecting = new List<Ring>();
	
	
	[HideInInspector]
	public List<Ring> collectingToHud = new List<Ring>();
	
	
	private List<Ring> finishedCollecting = new List<Ring>();
	
	
	private float earnedRings;
	
	
	private float spentRings;
	
	
	private float bestSoFar;
	
	
	private float ringFlyingSpeed = 1f;
	
	
	private float ringFlyingSpeedToHud = 1f;
	
	
	private float ringDetectDistance = 5f;
	
	
	/// <summary>
	/// Rings counted in this run, together with the saved lifetime coin total that Init loads.
	/// </summary>
	public float totalCollected;
	
	
	public float currentTotal;
	
	
	public float currRings
	{
		get
		{
			return this.earnedRings - this.spentRings;
		}
		set
		{
			this.earnedRings = value + this.spentRings;
		}
	}
	
	
	public float EarnedRings
	{
		get
		{
			return this.earnedRings;
		}
		set
		{
			this.earnedRings = value;
		}
	}
	
	
	public float SpentRings
	{
		get
		{
			return this.spentRings;
		}
		set
		{
			this.spentRings = value;
		}
	}
	
	
	public static RingCollect GetInstance
	{
		get
		{
			return RingCollect.myInstance;
		}
	}
	
	
	private void Awake()
	{
		// A second copy destroys its own GameObject, so GetInstance always returns the first one
		// to wake.
		if (RingCollect.myInstance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		RingCollect.myInstance = this;
	}
	
	
	private void Start()
	{
		this.soundManager = SoundManager.GetInstance;
		this.gameHud = GameHud.GetInstance;
		this.tileGenerator = TileGenerator.GetInstance;
		this.player = PlayerController.GetInstance;
		this.ringDest = ObjectFinder.mapping[ObjectFinder.ObjectName.RingDestination];
		this.suckTowards = this.player.transform;
		// Needs the player, tile generator and ObjectFinder mapping to be ready, because every
		// field that Update reads is set here.
		this.Init();
	}
	
	
	public void SetSuctionPoint(Transform vacuumObj)
	{
	}
	
	
	private void Update()
	{
		// Only one group per tile is pulled in: the normal ring group wins, and the jump group is
		// used only when the normal one is missing or off.
		if (this.player.vacuuming)
		{
			if (this.tileGenerator.currentTile.ringGroup != null && this.tileGenerator.currentTile.ringGroup.on)
			{
				this.VacuumRings(this.tileGenerator.currentTile.ringGroup);
			}
			else if (this.tileGenerator.currentTile.jumpRingGroup != null && this.tileGenerator.currentTile.jumpRingGroup.on)
			{
				this.VacuumRings(this.tileGenerator.currentTile.jumpRingGroup);
			}
			if (this.tileGenerator.nextTile && this.tileGenerator.nextTile.ringGroup != null && this.tileGenerator.nextTile.ringGroup.on)
			{
				this.VacuumRings(this.tileGenerator.nextTile.ringGroup);
			}
			else if (this.tileGenerator.nextTile && this.tileGenerator.nextTile.jumpRingGroup != null && this.tileGenerator.nextTile.jumpRingGroup.on)
			{
				this.VacuumRings(this.tileGenerator.nextTile.jumpRingGroup);
			}
			// Magnet rings head for a point 1.5 units ahead of the player along its move
			// direction. Each frame they cover a share of the gap equal to deltaTime times the
			// speed clamped to 6..400. At speed 1 that is 10, so at 60 fps about a sixth of the
			// remaining distance.
			Vector3 b = this.suckTowards.position + this.player.moveDirection * 1.5f;
			for (int i = 0; i < this.collecting.Count; i++)
			{
				Ring ring = this.collecting[i];
				ring.transform.Translate((b - ring.transform.position) * (Time.deltaTime * Mathf.Clamp(this.ringFlyingSpeed * 10f, 6f, 400f)));
			}
		}
		for (int j = 0; j < this.collectingToHud.Count; j++)
		{
			Ring ring2 = this.collectingToHud[j];
			Vector3 vector = (this.ringDest.transform.position - ring2.transform.position) * (Time.deltaTime * Mathf.Clamp(this.ringFlyingSpeedToHud * 10f, 5f, 400f));
			ring2.transform.Translate(vector);
			// movedToHud is set elsewhere, by RingTimeout or by the RingCollector trigger. Until
			// then a ring keeps flying toward the destination.
			if (ring2.movedToHud)
			{
				this.finishedCollecting.Add(ring2);
				this.FinalRingCollection(ring2);
			}
		}
		// Finished rings are removed only after the loop, so the list is not changed while it is
		// being walked.
		for (int k = 0; k < this.finishedCollecting.Count; k++)
		{
			this.collectingToHud.Remove(this.finishedCollecting[k]);
		}
		this.finishedCollecting.Clear();
	}
	
	
	/// <summary>
	/// A ring qualifies when it lies no more than ringDetectDistance (5) ahead along the exact ±1
	/// move axis and within ±5 to the side. Rings behind the player also pass the forward test.
	/// </summary>
	private void VacuumRings(RingGroup ringGroup)
	{
		for (int i = 0; i < ringGroup.rings.Count; i++)
		{
			Ring ring = ringGroup.rings[i];
			if (!ring.collected)
			{
				if (this.player.moveDirection.x == 1f && ring.transform.position.x < this.player.transform.position.x + this.ringDetectDistance)
				{
					if (ring.transform.position.z < this.player.transform.position.z + this.ringDetectDistance)
					{
						if (ring.transform.position.z > this.player.transform.position.z - this.ringDetectDistance)
						{
							this.VacuumCollectRing(ring);
						}
					}
				}
				else if (this.player.moveDirection.x == -1f && ring.transform.position.x > this.player.transform.position.x - this.ringDetectDistance)
				{
					if (ring.transform.position.z < this.player.transform.position.z + this.ringDetectDistance)
					{
						if (ring.transform.position.z > this.player.transform.position.z - this.ringDetectDistance)
						{
							this.VacuumCollectRing(ring);
						}
					}
				}
				else if (this.player.moveDirection.z == 1f && ring.transform.position.z < this.player.transform.position.z + this.ringDetectDistance)
				{
					if (ring.transform.position.x < this.player.transform.position.x + this.ringDetectDistance)
					{
						if (ring.transform.position.x > this.player.transform.position.x - this.ringDetectDistance)
						{
							this.VacuumCollectRing(ring);
						}
					}
				}
				else if (this.player.moveDirection.z == -1f)
				{
					if (ring.transform.position.z > this.player.transform.position.z - this.ringDetectDistance)
					{
						if (ring.transform.position.x < this.player.transform.position.x + this.ringDetectDistance)
						{
							if (ring.transform.position.x > this.player.transform.position.x - this.ringDetectDistance)
							{
								this.VacuumCollectRing(ring);
							}
						}
					}
				}
			}
		}
	}
	
	
	private void VacuumCollectRing(Ring ring)
	{
		ring.collected = true;
		// The collected flag is set either way, but the list checks keep one ring from being
		// queued twice or pulled back from the HUD flight.
		if (!this.collecting.Contains(ring) && !this.collectingToHud.Contains(ring))
		{
			this.collecting.Add(ring);
		}
	}
	
	
	public void Init()
	{
		this.spentRings = 0f;
		this.currRings = 0f;
		this.currentTotal = 0f;
		this.totalCollected = 0f;
		this.bestSoFar = KeychainPrefs.GetFloat("bestScoreInt");
		this.currentTotal = KeychainPrefs.GetFloat(GuiMenuStats.LIFE_COINS_KEY);
		this.sinceLastRing = Time.time;
	}
	
	
	/// <summary>
	/// While the magnet is on, each ring counts vacuumMultiplier times. For example, one ring with
	/// a multiplier of 2 adds 2 to both currentTotal and currRings.
	/// </summary>
	public void AddRings(int ringCount)
	{
		if (this.player.vacuuming)
		{
			ringCount *= this.player.vacuumMultiplier;
		}
		this.currentTotal += (float)ringCount;
		if (this.currRings > this.bestSoFar)
		{
			this.bestSoFar = this.currRings;
		}
		for (int i = 0; i < ringCount; i++)
		{
			this.currRings += 1f;
		}
	}
	
	
	private void OnTriggerEnter(Collider collision)
	{
		bool flag = collision.gameObject.GetComponent<Collider>().CompareTag("Ring");
		if (flag)
		{
			Ring component = collision.GetComponent<Ring>();
			// The collider is turned off on first contact, so RingTimeout is started once per ring
			// even if the trigger fires again.
			if (!this.collectingToHud.Contains(component))
			{
				if (component.myCollider.enabled)
				{
					base.StartCoroutine(this.RingTimeout(component));
					component.myCollider.enabled = false;
				}
				if (this.collecting.Contains(component))
				{
					this.collecting.Remove(component);
				}
				if (!this.collectingToHud.Contains(component))
				{
					this.collectingToHud.Add(component);
					// Rings that come within 0.5 s of each other raise the pitch by 0.01 each, up
					// to 1.3. A gap resets it to 1. From a reset, thirty quick rings take the
					// pitch from 1.0 to 1.3.
					if (Time.time - this.sinceLastRing > 0.5f)
					{
						this.pitch = 1f;
						this.sinceLastRing = Time.time;
					}
					else
					{
						if (this.pitch < 1.3f)
						{
							this.pitch += 0.01f;
						}
						this.sinceLastRing = Time.time;
					}
					if (flag)
					{
						this.soundManager.PlayRingSound(this.pitch);
						this.player.IncreaseSpeed();
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// When a group is taken away early, any ring still flying is counted at once, so no pickup is
	/// lost.
	/// </summary>
	public void EarlyAbortRingGroupCollect(RingGroup ringGroup)
	{
		foreach (Ring ring in ringGroup.rings)
		{
			if (this.collecting.Contains(ring) || this.collectingToHud.Contains(ring))
			{
				this.collecting.Remove(ring);
				this.collectingToHud.Remove(ring);
				this.FinalRingCollection(ring);
			}
		}
	}
	
	
	/// <summary>
	/// Clears the ring's flags and hides it, so the group can show the ring again later. This is
	/// also where every ring gets counted.
	/// </summary>
	private void FinalRingCollection(Ring aRing)
	{
		this.AddRings(1);
		aRing.collected = false;
		aRing.movedToHud = false;
		aRing.myRenderer.enabled = false;
	}
	
	
	private bool Equals(Color arg1, Color arg2)
	{
		return arg1.g == arg2.g && arg1.b == arg2.b && arg1.a == arg2.a;
	}
	
	
	/// <summary>
	/// Sets movedToHud after 0.15 s, so a ring is counted even if it never reaches the HUD trigger.
	/// It also stops the ring's gem sparkle.
	/// </summary>
	public IEnumerator RingTimeout(Ring ring)
	{
		yield return new WaitForSeconds(0.15f);
		if (!ring.movedToHud)
		{
			ring.movedToHud = true;
		}
		GemParticleManager gemManager = GemParticleManager.instance;
		if (gemManager)
		{
			gemManager.gemsToSparkle.Remove(ring.transform);
		}
		yield break;
	}
	
	
	private float pitch;
	
	
	private float sinceLastRing;
	
	
	private TileGenerator tileGenerator;
	
	
	private PlayerController player;
	
	
	private Transform suckTowards;
	
	
	public GameObject ringDest;
	
	
	public AudioClip ring;
	
	
	private GameHud gameHud;
	
	
	private SoundManager soundManager;
	
	
	public static RingCollect myInstance;
}
