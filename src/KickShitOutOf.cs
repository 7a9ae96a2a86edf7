/*
 * Knocks a loose object away when the player runs into it, turning on physics for the object at
 * first contact.
 */
using UnityEngine;

public class KickShitOutOf : MonoBehaviour {

    PlayerController player;


	void Start () 
    {
        player = PlayerController.GetInstance;
	}
	
	void OnCollisionEnter(Collision hit)
    {
        if (hit.gameObject.CompareTag("Player"))
        {
            if (GetComponent<Rigidbody>().isKinematic)
            {
                GetComponent<Rigidbody>().isKinematic = false;
                GetComponent<Rigidbody>().useGravity = true;
            }

            // Pushes 50 along the player's direction and 15 upward, plus a random sideways push of
            // up to 35 either way. Example: moving (0,0,1) gives (±up to 35, 15, 50); when x is
            // nonzero, the random part replaces z instead.
            Vector3 forceVector = player.moveDirection;
            forceVector *= 50f;
            forceVector.y += 15f;

            if (forceVector.x == 0)
            {
                if (UnityEngine.Random.value > .5f)
                {
                    forceVector.x = 35f * UnityEngine.Random.value;
                }
                else
                {
                    forceVector.x = -35f * UnityEngine.Random.value;
                }
            }
            else
            {
                if (UnityEngine.Random.value > .5f)
                {
                    forceVector.z = 35f * UnityEngine.Random.value;
                    
                }
                else
                {
                    forceVector.z = -35f * UnityEngine.Random.value;
                }
            }

            GetComponent<Rigidbody>().AddForce(forceVector);
        }
    }
}
