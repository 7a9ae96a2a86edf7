/*
 * A trigger at the ring destination marks arriving rings as movedToHud, so RingCollect counts them
 * on its next Update. It also stops their gem sparkle.
 */
using UnityEngine;

public class RingCollector : MonoBehaviour
{
	
	
	private void Start()
	{
	}
	
	
	private void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.GetComponent<Collider>().CompareTag("Ring"))
		{
			Ring component = collision.gameObject.GetComponent<Ring>();
			if (!component.movedToHud)
			{
				collision.gameObject.GetComponent<Ring>().movedToHud = true;
			}
			GemParticleManager gemManager = GemParticleManager.instance;
			if (gemManager)
			{
				gemManager.gemsToSparkle.Remove(component.transform);
			}
		}
	}
}
