/*
 * The tutorial runs: none, the main-menu one, the arena one and the first match.
 */
public enum TutorialSequence
{
	None,
	Main,
	Arena,
	Match
}
