/*
 * Plain data for one arena opponent: its display fields plus its deck and id.
 */
using UnityEngine;

public class ArenaOpponentInformation
{
		public string name;

		public RawDeck deck;

		public string texID;

		public string castle;

		public int rewardAmnt;

		public string uuid;
}
