/*
 * Counts an awarded amount up on a label in steps while a ring sound plays, then credits the
 * inventory once the count finishes. RingUpConsumable sets up the steps and schedules NextRing,
 * which reschedules itself every notfyInterval until Complete runs.
 */
using UnityEngine;

public class ConsumableRinger : MonoBehaviour {

	public AudioClip ringLoopSound;

	public UILabel labelToUpdate;

	// Use this for initialization
	void Start () {
	}

	private AudioSource ringLoopSource = null;
	float stopTime = 0.0f;

	private int totalAwarded = 0;
	public float playForDuration = 1.3f;
	public float notfyInterval = 0.06f;
	private int currencyAmountDisplayed = 0;
	private DoneRingDelegate doneRing;

	private int currencyRemaining = 0;
	private int currencyPerRing = 0;
	InventoryManager.ComsumableType type;

	public void RingUpConsumable(int awarded, 
	                             InventoryManager.ComsumableType consumableType = 0,
	                             DoneRingDelegate doneRingDelegate = null)
	{
		totalAwarded = awarded;

		currencyRemaining = awarded;
		type = consumableType;
		doneRing = doneRingDelegate;

		// The step size spreads the amount over playForDuration: 1000 × 0.06 / 1.3 gives about 46
		// per step, or about 22 steps. Small awards round down to 0 and are raised to 1.
		currencyPerRing = (int)(awarded * notfyInterval / playForDuration);

		if (currencyPerRing == 0){ //if does little ringup
			currencyPerRing = 1;
		}

		SoundManager sMan = SoundManager.GetInstance;
			SoundManager.GetInstance.PlaySoundNoSource(ringLoopSound, 
		                                                  SoundManager.GetInstance.GetGuiSoundVol(), 
		                                                  SoundManager.SoundType.GUISounds, 
		                                                  1.0f, 
		                                                  0.0f);


		Invoke("NextRing", notfyInterval);
	}


	void NextRing(){
		// The last step adds whatever remains, for example 34 after 21 steps of 46, so the label
		// rises by exactly the award.
		if (currencyRemaining > currencyPerRing)
		{

			currencyAmountDisplayed += currencyPerRing;
			labelToUpdate.text = currencyAmountDisplayed.ToString();
			currencyRemaining -= currencyPerRing;
			Invoke("NextRing", notfyInterval);
		}
		else
		{
			currencyAmountDisplayed += currencyRemaining;
			labelToUpdate.text = currencyAmountDisplayed.ToString();
			Complete();
			
			
		}
	}

	void Complete(){
		// The inventory is credited with the full award only here, after the count-up. The
		// callback is then cleared so it fires once.
		InventoryManager.instance.AddItemCount(type, totalAwarded, InventoryManager.TransactionType.Earned);
		if (doneRing != null)
		{
			doneRing();
		}
		doneRing = null;

	}
	
	
}
