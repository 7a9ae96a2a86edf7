/*
 * Whom a card effect targets: Player is the one who plays the card, enemy the opponent.
 */
public enum Party
{
	Player,
	enemy
}
