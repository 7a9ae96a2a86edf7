/*
 * The particle effect a card plays when it lands; NONE plays nothing.
 */
public enum EffectId
{
	NONE,
	Gem_Loss,
	CannonBall_Volley,
	PlayerMouseClick,
	VictoryFireWorks
}
