/*
 * A losing prize: plays its sound and goes back; only its available flag can make it unavailable.
 */
using UnityEngine;

class SpinPrizeNothing : SpinPrize
{
	public AudioClip prizeSound;
	
	public override void SpecificallyAward()
	{		
		SoundManager soundInstance = SoundManager.GetInstance;
		soundInstance.PlaySoundNoSource(prizeSound, soundInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1.0f, 0.0f);
		
		SpinnerManager.GetInstance.Back();
	}
	
	public override bool SpecificallyUnavailable()
	{	
		return false;
	}

}
