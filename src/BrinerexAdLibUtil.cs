/*
 * Rotates an ad network order so that the network after the last one used comes first, which gives
 * round-robin turns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class BrinerexAdLibUtil {
	/// <summary>
	/// Given the order coming from the cloud, shuffle it according to last network and round robin settings.
	/// </summary>
	public static List<string> GetOrder(List<string> cloudOrder, bool roundRobin, string lastNetwork) {
		if (roundRobin) {
			// For example, [a, b, c] with last b gives [c, a, b]. If last is absent, or round
			// robin is off, the same list object comes back unchanged.
			int indexOfLastNetwork = cloudOrder.IndexOf(lastNetwork);
			if (indexOfLastNetwork >= 0) {
				List<string> resultOrder = new List<string>();
				for (int i = (indexOfLastNetwork + 1); i < cloudOrder.Count; i++) {
					resultOrder.Add(cloudOrder[i]);
				}
				for (int i = 0; i <= indexOfLastNetwork; i++) {
					resultOrder.Add(cloudOrder[i]);
				}
				return resultOrder;
			} else {
				return cloudOrder;
			}
		} else {
			return cloudOrder;
		}
	}
}
