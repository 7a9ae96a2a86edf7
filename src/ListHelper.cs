/*
 * List utilities. Shuffle puts a list into a uniformly random order in place (Fisher-Yates).
 */
using System.Collections.Generic;

public static class ListHelper
{
	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
