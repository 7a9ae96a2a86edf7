/*
 * An accessory prop that a powerup attaches to the player. While hidden it waits in the tile
 * generator's pool. Its physics body stays kinematic and posed until PutToSleep(false) releases
 * it. It can also grow a trail under the board's back-bottom transform.
 */
using UnityEngine;

public class PowerUpAccessory : MonoBehaviour {

	public Transform trailPrefab;
	Transform trailObject;
	Vector3 trailStartPos = new Vector3(0,0,0);
	/// <summary>
	/// The trail's local rotation relative to boardBackBottom, given as raw quaternion components.
	/// </summary>
	Quaternion trailStartRot = new Quaternion(.5f,-.5f,-.5f,-.5f);
	
	public Vector3 posRelativeToPlayer;
	public Vector3 rotRelativeToPlayer;
	public ParticleSystem particlesOnEnable;
	public GameObject animatableObj;
	public Renderer myRenderer;
	TileGenerator tileGenerator;
	
	private Renderer[] myRenderers;
	private Rigidbody myRigidbody;
	private Collider myCollider;
	private Vector3 origPos;
	private Quaternion origRot;
	public Transform boardBackBottom;
	private GameObject toDelete;
	
	void Awake() {
		// Renderers are gathered once and then hidden, so the accessory starts invisible.
		if(myRenderers == null || myRenderers.Length == 0) {
			myRenderers = GetComponentsInChildren<Renderer>();
		}
		Renderers(false);
		
		if(animatableObj) {
			myRigidbody = animatableObj.GetComponentInChildren<Rigidbody>();
			myCollider = animatableObj.GetComponentInChildren<Collider>();
			// The rest pose is recorded so PutToSleep(true) can snap the animated part back to it.
			origPos = animatableObj.transform.localPosition;
			origRot = animatableObj.transform.localRotation;
		}
		
		PutToSleep(true);
	}
	
	// Use this for initialization
	void Start () {
		tileGenerator = TileGenerator.GetInstance;
        transform.rotation = Quaternion.identity;
		
		StartNewTrail();
	}
	
	/// <summary>
	/// The trail is unparented so it stays where it is, and it is destroyed after 1.5 s.
	/// trailObject still refers to it afterwards.
	/// </summary>
	public void LoseTrail() {
		if (trailObject != null) {
			trailObject.parent = null;
			toDelete = trailObject.gameObject;
			Destroy(toDelete, 1.5f);
		}
	}
	
	/// <summary>
	/// The trail is parented to boardBackBottom, so that transform must be assigned whenever
	/// trailPrefab is.
	/// </summary>
	public void StartNewTrail() {
		if (trailPrefab != null) {
			trailObject = (Transform)Instantiate(
				trailPrefab, 
				boardBackBottom.position+trailStartPos,
				Quaternion.identity);
				
			trailObject.parent = boardBackBottom;
			trailObject.localPosition = trailStartPos;
			trailObject.localRotation = trailStartRot;
		}
	}
	
	/// <summary>
	/// Sleeping makes the body kinematic and gravity-free with a trigger collider. Waking reverses
	/// this. The rigidbody is returned so callers can push it; null means there is no physics body.
	/// </summary>
	public Rigidbody PutToSleep(bool sleep) {
		if(animatableObj && sleep) {
			animatableObj.transform.localPosition = origPos;
			animatableObj.transform.localRotation = origRot;
		}
		
		if(myRigidbody) {
			myRigidbody.isKinematic = sleep;
			myRigidbody.useGravity = !sleep;
			// A collider on animatableObj is required whenever it has a rigidbody.
			myCollider.isTrigger = sleep;
			return myRigidbody;
		}
		
		return null;
	}
	
	public void Activate(Transform attachPoint) {
		PutToSleep (true);
		Renderers (true);
		
		// Parenting first makes the local offset and Euler rotation relative to the attach point.
		transform.parent = attachPoint;
		transform.localPosition = posRelativeToPlayer;
		transform.localRotation = Quaternion.Euler(rotRelativeToPlayer.x, rotRelativeToPlayer.y, rotRelativeToPlayer.z);
		
		if(particlesOnEnable) {
			particlesOnEnable.Play();
		}
	}

	public void DeActivate() {
		PutToSleep (true);
		Renderers (false);
		
		// Hiding the accessory returns it to the tile generator's pool object and position.
		transform.parent = tileGenerator.poolGameObject;
		transform.position = tileGenerator.poolPosition;	
	}
	
	void Renderers(bool enabled) {
		foreach(Renderer r in myRenderers) {
			r.enabled = enabled;
		}
	}
}
