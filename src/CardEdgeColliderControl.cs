/*
 * Toggles a card's left and right edge colliders, both disabled on Awake; an unassigned collider
 * is skipped.
 */
using UnityEngine;

public class CardEdgeColliderControl : MonoBehaviour
{

		public Collider leftCollider;
		public Collider rightCollider;
		
		void Awake ()
		{
				SetCollidersActive (false, false);
		}
		
		public void SetCollidersActive (bool LCollider, bool RCollider)
		{
				if (leftCollider) {
						leftCollider.enabled = LCollider;
				}
				if (rightCollider) {
						rightCollider.enabled = RCollider;
				}
		}
}
