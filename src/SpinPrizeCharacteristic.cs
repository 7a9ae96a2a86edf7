/*
 * What is special about a spinner prize: NOTHING is the losing prize (the reels show fillers and the
 * payout list leaves it out), CONSUMABLE a plain prize of coins, spins or bucks.
 */
public enum SpinPrizeCharacteristic
{
	NOTHING,
	FREE_SPIN,
	MOUNT,
	CONSUMABLE
}
