/*
 * Scene singleton that returns a random card name from the inspector list `specialCards`. The list
 * must not be empty, because both return paths index it.
 */
using UnityEngine;

public class GiftManager : MonoBehaviour {

    public static GiftManager instance;

    public string[] specialCards;
    public bool giftingEnabled;

    void Awake(){
        instance = this;    
    }

    public string selectSpecialCard() {
    	// Random.value can return exactly 1, which makes the index equal to Length. The check
    	// sends that case to the first card.
    	int rareIndex = (int)Mathf.Floor( Random.value * specialCards.Length);
    	if(rareIndex < specialCards.Length){
    		return specialCards[rareIndex];
    	}

    	return specialCards[0];
    }
}
