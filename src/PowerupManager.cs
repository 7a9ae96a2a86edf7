using UnityEngine;
using System.Collections.Generic;
using System;

public class PowerupManager : MonoBehaviour {

	public List<GameObject> powerupPrefabs = new List<GameObject>(); //Holds prefabs for powerups
	
	private PowerupControl currentMount;
	private List<PowerupControl> powerupInstances = new List<PowerupControl>(); //Holds instances of powerup prefabs
	private List<PowerupControl> powerupInstancesUsed = new List<PowerupControl>();
	private List<PowerupControl> powerupOtherBin = new List<PowerupControl>();
	private PowerupControl resurrectPwrUp;
	private PowerupControl wadOCashPwrUp;
	private PowerupControl bucketOCashPwrUp;
	private PowerupControl freeSpinPwrUp;
	public static PowerupManager instance;
	
	private TileGenerator tileGenerator;
	private PlayerController player;
	private List<int> probabilities = new List<int>();
	private InventoryManager inventoryManager;
	private WeightingProfiler weightingProfiler;

	public enum PowerupType
	{
		Invulnerable,
		Shadow,
		Vacuum,
		Rings,
		Tricycle,
		Pogo,
		Skateboard,
		Mower,
		None,
		Resurrect,
		WadOCash,
		BucketOCash,
		FreeSpin
	}

	//Holds powerup and probability weight
	struct WeightedPwrUpProbability
	{
		public PowerupControl pwrUp { get; set; }
		public float weight { get; set; }
		public float cumulative { get; set; }
	}
	
	void Awake()
	{
		if(instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}
	
	void Start () 
	{
		GetReferences();

		//reset powerups
		InitMountAndPowerups(true);
	}
	
	void GetReferences()
	{		
		player = PlayerController.GetInstance;
		tileGenerator = TileGenerator.GetInstance;
		inventoryManager = InventoryManager.instance;
		weightingProfiler = WeightingProfiler.instance;
	}
	
	public void InitMountAndPowerups(bool useRandom = false)
	{
		//Clear past powerups		
		ClearPowerupInstances(powerupInstances);
		ClearPowerupInstances(powerupInstancesUsed);
		ClearPowerupInstances(powerupOtherBin);
		
		InitPowerUps(powerupPrefabs, powerupInstances);
	}
	
	public void InitMount(bool launchedFromMenu = false, bool pickRandom = false, MountItem specificMount = null)
	{
		GetReferences();
		//If needed references don't exist, return
		if(inventoryManager == null || player == null || tileGenerator == null)
		{
			return;
		}

		StoreItem theMount = null;
		
		//if a specific mount is specified use that one
		if(specificMount != null)
		{
			theMount = specificMount;
		}
		else
		{
			if(pickRandom)
			{
				UtilScript.LogError("Mount initializing... use random NOT IMPLEMENTED");
			}
		}

		//Only okay to proceed if the mount is not null
		if (theMount != null)
		{
			MountItem m = (MountItem)theMount;
			
			//This is the SAME stored mount from before, don't respawn a brand new one
			if(currentMount != null && currentMount.powerupType == m.mountType)
			{
				float yOffset = -100f;
				if(!launchedFromMenu)
				{	
					currentMount.transform.position = tileGenerator.secondTileLocation.position + new Vector3(0, yOffset, -12);
				}
				else
				{
					currentMount.transform.position = tileGenerator.secondTileLocation.position + new Vector3(0, yOffset, 12);
				}

				//Set the player controller's reference to the skateboard to the current booster
				player.skateboardControl = currentMount;
			}
			//Not a repeat, clear old and instantiate new
			else
			{	
				UnloadMount();

				if(m.mountType == PowerupType.None)
				{
					return;
				}
				
				//Pick animations for the new booster and load those onto the player
				player.LoadMountAnimations(m.mountType);

				Resources.UnloadUnusedAssets();
				GC.Collect();
								
				PowerupControl mountClone = (PowerupControl)Resources.Load("Mounts/" + m.mountType, typeof(PowerupControl));

				PowerupControl modifiedMount;
				
				float yOffset2 = -100f;
				
				if(!launchedFromMenu)
				{	
					//Instantiate mount
					modifiedMount  = (PowerupControl)Instantiate(mountClone, tileGenerator.secondTileLocation.position + new Vector3(0, yOffset2, -12), Quaternion.identity);		

				}
				else
				{	
					//Instantiate mount
					modifiedMount  = (PowerupControl)Instantiate(mountClone, tileGenerator.secondTileLocation.position + new Vector3(0, yOffset2, 12), Quaternion.identity);
				}

				modifiedMount.transform.parent = this.transform;
				
				//Get first accessory (Magnet, rocket pack, shield, steel wool, the fart)
				if(modifiedMount.powerUpAccessory1)
				{
					GameObject acc1 = (GameObject)Instantiate(modifiedMount.powerUpAccessory1.gameObject, tileGenerator.poolPosition, Quaternion.identity);
					PowerUpAccessory acc1Instance = acc1.GetComponent<PowerUpAccessory>();
					acc1Instance.transform.parent = tileGenerator.poolGameObject;
					
					modifiedMount.powerUpAccessory1Instance = acc1Instance;
				}
				
				//Set the reference to the current mount as the one just instantiated
				currentMount = modifiedMount;
				
				//Set the player controller's reference to the skateboard to the current booster
				player.skateboardControl = currentMount;

			}
			
			//Make booster and powerup visible (it may have been previously invisible when in world for example)
			currentMount.Renderers(true);
		}
		else if(currentMount)
		{
			UnloadMount();
			currentMount = null;
			player.skateboardControl = null;
		}
	}
	
	public void UnloadMount()
	{
		if(currentMount != null)
		{
			if(currentMount.powerUpAccessory1Instance != null)
			{	
				Destroy(currentMount.powerUpAccessory1Instance.gameObject);
			}
			if(currentMount.powerUpAccessory2Instance != null)
			{	
				Destroy(currentMount.powerUpAccessory2Instance.gameObject);
			}
			Destroy(currentMount.gameObject);
		}
		player.UnoadMountAnimations();
	}
	
	void InitPowerUps(List<GameObject> prefabs, List<PowerupControl> instances)
	{	
		
		foreach(GameObject pwrUp in prefabs)
		{
			PowerupType type = pwrUp.GetComponent<PowerupControl>().powerupType;
			InventoryManager.UpgradeableType invtType = pwrUp.GetComponent<PowerupControl>().upgradeType;
			int count = inventoryManager.GetItemCount(invtType);
			
			//Special powerup
			bool isSpecialPower = (type == PowerupType.Resurrect || type == PowerupType.BucketOCash || type == PowerupType.WadOCash || type == PowerupType.FreeSpin);

			//add if they equipped it
			//instantiate if we're need that powerup
			if(count > 0 || (isSpecialPower))
			{
				GameObject pwrUpClone = (GameObject)Instantiate(pwrUp, tileGenerator.poolPosition, Quaternion.identity);
				PowerupControl modifiedPwrUp = pwrUpClone.GetComponent<PowerupControl>();
				modifiedPwrUp.transform.parent = this.transform;
				
				//Get first accessory (Magnet, rocket pack, shield, steel wool, the fart)
				if(modifiedPwrUp.powerUpAccessory1)
				{
					GameObject acc1 = (GameObject)Instantiate(modifiedPwrUp.powerUpAccessory1.gameObject, tileGenerator.poolPosition, Quaternion.identity);
					PowerUpAccessory acc1Instance = acc1.GetComponent<PowerUpAccessory>();
					acc1Instance.transform.parent = tileGenerator.poolGameObject;
					
					modifiedPwrUp.powerUpAccessory1Instance = acc1Instance;
				}
				
				//Get second accessory (fart smell lines)
				if(modifiedPwrUp.powerUpAccessory2)
				{
					GameObject acc2 = (GameObject)Instantiate(modifiedPwrUp.powerUpAccessory2.gameObject, tileGenerator.poolPosition, Quaternion.identity);
					PowerUpAccessory acc2Instance = acc2.GetComponent<PowerUpAccessory>();
					acc2Instance.transform.parent = tileGenerator.poolGameObject;
					
					modifiedPwrUp.powerUpAccessory2Instance = acc2Instance;
				}
				
				instances.Add(modifiedPwrUp);
			}
		}
		
		//Pull resurrect powerup out of pool
		for(int i = 0; i < powerupInstances.Count; i++)
		{
			if(powerupInstances[i].powerupType == PowerupType.Resurrect)
			{
				resurrectPwrUp = powerupInstances[i];
				powerupOtherBin.Add(powerupInstances[i]);
				powerupInstances.Remove(powerupInstances[i]);
			}
		}
		
		//Pull bucket of cash powerup out of pool
		for(int i = 0; i < powerupInstances.Count; i++)
		{
			if(powerupInstances[i].powerupType == PowerupType.BucketOCash)
			{
				bucketOCashPwrUp = powerupInstances[i];
				powerupOtherBin.Add(powerupInstances[i]);
				powerupInstances.Remove(powerupInstances[i]);
			}
		}
		
		//Pull wad o cash powerup out of pool
		for(int i = 0; i < powerupInstances.Count; i++)
		{
			if(powerupInstances[i].powerupType == PowerupType.WadOCash)
			{
				wadOCashPwrUp = powerupInstances[i];
				powerupOtherBin.Add(powerupInstances[i]);
				powerupInstances.Remove(powerupInstances[i]);
			}
		}
		
		//Pull free spin powerup out of pool
		for(int i = 0; i < powerupInstances.Count; i++)
		{
			if(powerupInstances[i].powerupType == PowerupType.FreeSpin)
			{
				freeSpinPwrUp = powerupInstances[i];
				powerupOtherBin.Add(powerupInstances[i]);
				powerupInstances.Remove(powerupInstances[i]);
			}
		}
		
		//adds the whole list of powerups again so each one is in the pool twice
		powerupInstances.AddRange(powerupInstances);
	}

	//Randomly picks a powerup
	public PowerupControl GetRandomPowerup()
	{
		//If we're out of powerups, add the used powerups back into the pool
		if(powerupInstances.Count == 0)
		{
			powerupInstances.AddRange(powerupInstancesUsed);
			powerupInstancesUsed.Clear();
		}
		
		//Still nothing to pick from
		if(powerupInstances.Count == 0)
		{
			return null;
		}

		int randIndex = UnityEngine.Random.Range(0, powerupInstances.Count - 0);

		PowerupControl testPwr = powerupInstances[randIndex];
		
		//Make sure it's not being used and is not a repeat powerup
		if(testPwr != null && !testPwr.isBeingUsed && testPwr.powerupType != PowerupType.Resurrect)
		{
			powerupInstances.Remove(testPwr);
			powerupInstancesUsed.Add(testPwr);
			return testPwr;
		}
		
		foreach(PowerupControl pwr in powerupInstances)
		{
			if(pwr != null && !pwr.isBeingUsed && pwr.powerupType != PowerupType.Resurrect)
			{
				powerupInstances.Remove(pwr);
				powerupInstancesUsed.Add(pwr);
				return pwr;
			}
		}	  
		
		//Didn't find a powerup...
		return null;
	}

	public PowerupControl GetPelican()
	{
		return resurrectPwrUp;
	}

	public PowerupControl GetWadOfCash()
	{
		return wadOCashPwrUp;
	}
	
	public PowerupControl GetBucketOfCash()
	{
		return bucketOCashPwrUp;
	}
	
	public PowerupControl GetFreeSpin()
	{
		return freeSpinPwrUp;
	}

	public PowerupControl GetCurrentMount()
	{
		return currentMount;
	}



	public void ToggleAllParticles(bool enable)
	{
		if(enable)
		{
			foreach(PowerupControl powerup in powerupInstances)
			{
				if(powerup.isBeingUsed)
				{
					powerup.EnableParticlesOnBillboard(false);
				}
			}
		}
		else
		{
			foreach(PowerupControl powerup in powerupInstances)
			{
				if(powerup.isBeingUsed)
				{
					powerup.EnableParticlesOnBillboard(true);
				}
			}
		}
	}
	
	void ClearPowerupInstances(List<PowerupControl> listToClear)
	{
		foreach(PowerupControl pwr in listToClear)
		{
			if(pwr.powerUpAccessory1Instance != null)
			{	
				Destroy(pwr.powerUpAccessory1Instance.gameObject);
			}
			if(pwr.powerUpAccessory2Instance != null)
			{	
				Destroy(pwr.powerUpAccessory2Instance.gameObject);
			}
			Destroy(pwr.gameObject);
		}
		listToClear.Clear();
	}
}
