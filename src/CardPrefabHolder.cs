/*
 * Pools card objects under this transform. Awake takes the existing children as the initial
 * inactive pool, and GetCard removes the last entry and activates it. Return reparents a card,
 * zeroes its position, resets its scale to 1 and deactivates it back into the list. When the pool
 * is empty, GetCard first creates three new copies of cardPrefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardPrefabHolder : MonoBehaviour
{
    public static CardPrefabHolder Instance;
	
	public List<GameObject> cards = new List<GameObject>();
	
	public GameObject cardPrefab;

    void Awake()
    {
        Instance = this;

		// fill in pool
        for (int i = 0; i < transform.childCount; i++)
        {
			cards.Add(transform.GetChild(i).gameObject);
			cards[i].SetActive(false);
        }
    }
	
	void Start()
	{
	}
	
	public GameObject GetCard()
	{
        Debug.Log("CardPrefabHolder - GetCard()");

		if (cards.Count == 0)
			CreateNewCards();
	
		// Last in, first out: the most recently returned card is handed out next.
		GameObject returnCard = cards[cards.Count - 1];
		
		cards.RemoveAt(cards.Count - 1);
		
		returnCard.SetActive(true);

		return returnCard;
	}
	
	public void Return(GameObject cardToReturn)
	{
		cardToReturn.transform.parent = transform;
		cardToReturn.transform.localPosition = new Vector3(0f, 0f, 0f);
		cardToReturn.transform.localScale = new Vector3(1f, 1f, 1f);
		
		cards.Add(cardToReturn);
		
		cardToReturn.SetActive(false);

	}

	void CreateNewCards()
	{
		for (int i = 0; i < 3; i++)
		{
			GameObject newCard = Instantiate(cardPrefab, transform.position, transform.rotation) as GameObject;
			
			newCard.transform.parent = transform;
			newCard.transform.localPosition = new Vector3(0f, 0f, 0f);
			newCard.transform.localScale = new Vector3(1f, 1f, 1f);
		
			cards.Add(newCard);
			
			newCard.SetActive(false);
		}
	}
}
