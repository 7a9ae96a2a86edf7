/*
 * What is special about a spinner prize; NOTHING is the default for plain prizes.
 */
public enum SpinPrizeCharacteristic
{
	NOTHING,
	FREE_SPIN,
	MOUNT
}
