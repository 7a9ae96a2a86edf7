/*
 * Holds the on-screen round timer displays for the opponent and user.
 */
using UnityEngine;

public class VSRoundTimer : MonoBehaviour {
	public RoundTimerDisplay opponentTimerDisplay;
	public RoundTimerDisplay userTimerDisplay;
}
