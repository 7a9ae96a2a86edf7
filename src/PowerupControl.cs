/*
 * A collectible powerup pickup and the accessories it drives. AddToScene places the pickup above a
 * tile and shows it. It also registers the pickup with GemParticleManager for sparkles.
 * RemoveFromScene undoes all of this and parks the pickup at the pool position. While visible it
 * spins at a speed set by its distance to the camera. After pickup, other scripts call Activate1
 * and Activate2 to attach the two accessory instances. DetachFromStreaker later throws them off
 * with physics, and DeActivate returns them to the pool.
 */
using UnityEngine;

public class PowerupControl : MonoBehaviour
{
	public UnityEngine.Renderer myRenderer;
    public PowerUpAccessory powerUpAccessory1;
	public PowerUpAccessory powerUpAccessory2;
	public PowerUpAccessory powerUpAccessory1Instance;
	public PowerUpAccessory powerUpAccessory2Instance;
    public ParticleSystem particleOnActivate;
	public ParticleSystem particleOnFollow;
	public Vector3 activatedParticleOffset;
	public Vector3 followParticleOffset;
	public bool particlesFollowJump;
	public Transform powerupParticleParent;
	/// <summary>
	/// Only read through the public getters; nothing in this class fills it.
	/// </summary>
	private ParticleSystem[] particlesBehindPowerup;
	private ParticleEmitter[] particleEmittersBehindPowerup;
	public bool usesSprite = true;
	
	Transform myTransform;
    public PowerupManager.PowerupType powerupType;
	public InventoryManager.UpgradeableType upgradeType;
	[HideInInspector]
	TileGenerator tileGenerator;
	[HideInInspector]
	public bool isBeingUsed;
	public bool isMount;
	public string animationPrefix;
	
	private Renderer[] myRenderers;
	private ParticleSystem[] allParticleSystems;
	private PowerupManager powerupManager;
	bool isVisible;
	float timeForFullRotation;

	public ParticleSystem[] GetParticlesBehindPowerup {
		get { return particlesBehindPowerup; }
	}

	public ParticleEmitter[] GetParticleEmittersBehindPowerup {
		get { return particleEmittersBehindPowerup; }
	}
	
	void Awake () {
		// Particle systems are collected once, including inactive ones being on children found
		// here.
		if(allParticleSystems == null || allParticleSystems.Length == 0) {
			allParticleSystems = GetComponentsInChildren<ParticleSystem>();
		}
		Renderers(false);
	}
	
	void Start () {
		tileGenerator = TileGenerator.GetInstance;
		powerupManager = PowerupManager.instance;
		myTransform = transform;
		// Turning billboard particles off in Start also clears any gem-manager registrations for
		// this transform.
		EnableParticlesOnBillboard(false);
		DisableAllPowerupsAtStart();
	}
	
	void DisableAllPowerupsAtStart() {
		foreach(ParticleSystem p in allParticleSystems) {
			// Every particle system is switched off at startup and stays off until other code
			// turns it on.
			p.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void EnableParticlesOnBillboard(bool enable) {
		GemParticleManager gemManager = GemParticleManager.instance;
		
		if(enable && gemManager) {
			gemManager.powerupsToSparkle.Add(myTransform);
			
			// Every pickup sparkles, but only Mower, Pogo, Skateboard and Tricycle also get
			// sunbursts.
			if(powerupType == PowerupManager.PowerupType.Mower || 
				powerupType == PowerupManager.PowerupType.Pogo ||
				powerupType == PowerupManager.PowerupType.Skateboard ||
				powerupType == PowerupManager.PowerupType.Tricycle) {
				gemManager.powerupsToSunburst.Add(myTransform);
			}
		}
		
		// Removal mirrors addition. List.Add does not check for duplicates, so two enable calls
		// leave two entries and removal takes out one.
		if(!enable && gemManager) {
			gemManager.powerupsToSparkle.Remove(myTransform);
			
			if(powerupType == PowerupManager.PowerupType.Mower || 
				powerupType == PowerupManager.PowerupType.Pogo ||
				powerupType == PowerupManager.PowerupType.Skateboard ||
				powerupType == PowerupManager.PowerupType.Tricycle) {
				gemManager.powerupsToSunburst.Remove(myTransform);
			}
		}
	}
	
	public void AddToScene(Tile tile, int entrance) {
		Renderers(true);
		tile.currentPowerUp = this;
		isBeingUsed = true;
		EnableParticlesOnBillboard(true);
		
		//Float above the ground by varying amounts
		float floor = tileGenerator.GetFloorForTile(tile);
		// The pickup floats one unit above the tile's floor height: a floor of 0.1 gives 1.1 above
		// the tile origin.
		float floatAboveGround = 1.0f+floor;	
		transform.position = tile.transform.position + new Vector3(0f,floatAboveGround,0f);	
		// Marking the tile as an obstacle and storing the pickup in currentPowerUp tie the pickup
		// to that tile until RemoveFromScene.
		tile.obstacle = true;
		myTransform.parent = tile.transform;
		myTransform.localRotation = Quaternion.identity;
	}
	
	public void RemoveFromScene(Tile tile) {
		Renderers(false);
		tile.currentPowerUp = null;
		isBeingUsed = false;
		EnableParticlesOnBillboard(false);
		
		transform.parent = powerupManager.transform;
		transform.localPosition = Vector3.zero;
		transform.position = tileGenerator.poolPosition;
		// Only straight tiles get their obstacle flag cleared; other tile types keep it.
		if (tile.currentType == Tile.TileType.Straight) tile.obstacle = false;
		
		if(powerUpAccessory1Instance) {
			powerUpAccessory1Instance.PutToSleep(true);
		}
		
		if(powerUpAccessory2Instance) {
			powerUpAccessory2Instance.PutToSleep(true);
		}
	}
	
	/// <summary>
	/// Only the single assigned renderer is toggled; child renderers are not.
	/// </summary>
	public void Renderers(bool enabled) {
		myRenderer.enabled = enabled;
	}
	
	// Update is called once per frame
	void Update () {
		// One full turn takes timeForFullRotation seconds. Once the pickup leaves the conditions,
		// isVisible is cleared, so spinning needs another BecameVisible call.
		if(usesSprite && isBeingUsed && isVisible) {			
			myTransform.Rotate(0f, (360f * Time.deltaTime / timeForFullRotation), 0f);	
		} else {
			isVisible = false;
		}	
	}
	
	public void BecameVisible() {
		myTransform.LookAt(Camera.main.transform);
		// Spin period is camera distance divided by run speed, so 30 units at speed 15 gives one
		// turn every 2 s. A zero run speed gives an infinite period and no spin.
		timeForFullRotation = Vector3.Distance(Camera.main.transform.position,myTransform.position)/PlayerController.GetInstance.runSpeed;
		isVisible = true;
	}
	
	public void DetachFromStreaker(Transform streaker) {
		if(powerUpAccessory1Instance) {
			// Waking the accessory returns its rigidbody, which is pushed with the streaker's
			// velocity. Unparenting then lets it fly free.
			ApplyForce(streaker, powerUpAccessory1Instance.PutToSleep(false));
			powerUpAccessory1Instance.transform.parent = null;
		}
		
		if(powerUpAccessory2Instance) {
			ApplyForce(streaker, powerUpAccessory2Instance.PutToSleep(false));
			powerUpAccessory2Instance.transform.parent = null;
		}
	}
	
	void ApplyForce(Transform streaker, Rigidbody r) {
		if(r) {
			// The streaker must carry a Rigidbody; its velocity is applied as a continuous-mode
			// force for one step.
			r.AddForce(streaker.GetComponent<Rigidbody>().velocity, ForceMode.Force);
		}
	}
	
	public void Activate1(Transform attachPoint) {
		if(powerUpAccessory1Instance) {
			powerUpAccessory1Instance.Activate(attachPoint);
		}
	}
	
	public void Activate2(Transform attachPoint) {
		if(powerUpAccessory2Instance) {
			powerUpAccessory2Instance.Activate(attachPoint);
		}
	}
	
	public void DeActivate() {
		if(powerUpAccessory1Instance) {
			// The accessory is first parked under the powerup manager. Its own DeActivate then
			// moves it to the pool parent and position.
			powerUpAccessory1Instance.transform.parent = powerupManager.transform;
			powerUpAccessory1Instance.transform.localPosition = Vector3.zero;
			powerUpAccessory1Instance.DeActivate();
		}
		
		if(powerUpAccessory2Instance) {
			powerUpAccessory2Instance.transform.parent = powerupManager.transform;
			powerUpAccessory2Instance.transform.localPosition = Vector3.zero;
			powerUpAccessory2Instance.DeActivate();
		}
	}
	
	public void StopAnimations() {		
		if(powerUpAccessory1Instance != null && powerUpAccessory1Instance.animatableObj) {
			powerUpAccessory1Instance.animatableObj.GetComponent<Animation>().Stop();
		}
		
		if(powerUpAccessory2Instance != null && powerUpAccessory2Instance.animatableObj) {
			powerUpAccessory2Instance.animatableObj.GetComponent<Animation>().Stop();
		}
	}

	public void PlayAnimation(string anim) {		
		// The clip plays only if the accessory's Animation has a state with that name. Stop then
		// CrossFade restarts it from a clean state.
		if(powerUpAccessory1Instance != null && powerUpAccessory1Instance.animatableObj 
			&& powerUpAccessory1Instance.animatableObj.GetComponent<Animation>()[anim]) {
	
			powerUpAccessory1Instance.animatableObj.GetComponent<Animation>().Stop();
			powerUpAccessory1Instance.animatableObj.GetComponent<Animation>().CrossFade(anim);
					
		}
		
		if(powerUpAccessory2Instance != null && powerUpAccessory2Instance.animatableObj
			&& powerUpAccessory2Instance.animatableObj.GetComponent<Animation>()[anim]) {
			powerUpAccessory2Instance.animatableObj.GetComponent<Animation>().Stop();
			powerUpAccessory2Instance.animatableObj.GetComponent<Animation>().CrossFade(anim);
		}
	}
}
