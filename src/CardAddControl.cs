/*
 * Builds and maintains a strip of card views under this object's grid. The AddCard overloads
 * instantiate cardPrefab as children, set each one up through SimpleCardView and link it to the
 * shared draggable panel. UpdateCard and UpdateAvailability later find children by name or touch
 * all of them. Sorting flows from the UI entry points (SortToggle, ToggleSortDir, PerformSort)
 * into Sort, which installs one of three static comparers on the grid and then calls
 * UpdateCardPositions. The comparers are static, so the chosen direction reaches them through the
 * static ascending field, which every instance shares.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class CardAddControl : MonoBehaviour
{

        /// <summary>
        /// Orders the grid can be put in. Sort maps each value to a comparer, and SortToggle cycles
        /// through them in the A-Z, COST, RARITY order that SortLabel's text names.
        /// </summary>
        public enum SortType
        {
                Alphabetical,
                GemCost,
                Rarity,
        }
        /// <summary>
        /// Local z given to every card when it is created and again on each UpdateCardPositions, so
        /// all cards keep one depth whatever the grid does to x and y.
        /// </summary>
        const float cardZPos = 253f;
        public GameObject cardPrefab;
        public UIDraggablePanel draggablePanel;
        /// <summary>
        /// Fetched in Awake, and fetched again in UpdateCardPositions if it is still null at that
        /// point.
        /// </summary>
        UIGrid grid;
        /// <summary>
        /// Direction read by the static comparers. Sort writes it just before installing one, so
        /// the latest Sort from any instance decides the direction for all of them.
        /// </summary>
        private static bool ascending = false;
        public UILabel SortLabel;
        public UILabel SortDisplayLabel;
        public UISprite sortArrowSprite;
        /// <summary>
        /// Direction chosen in this panel's UI. True pairs with the right arrow sprite and false
        /// with the left one, as ToggleSortDir sets them.
        /// </summary>
        private bool sortAsc = true;

        void Awake ()
        {
                grid = gameObject.GetComponent<UIGrid> ();
        }
		
        /// <summary>
        /// Normalises every child and then lays them out. Each card's z returns to cardZPos and its
        /// UIButtonOffset re-inits. A UIButtonScale that is still pressed gets OnPress(false), so a
        /// card moved mid-press is released. Then the grid repositions.
        /// </summary>
        public void UpdateCardPositions ()
        {		
                for (int i = 0; i < transform.childCount; i++) {
                        Vector3 pos = transform.GetChild (i).localPosition;
                        pos.z = cardZPos;
                        transform.GetChild (i).localPosition = pos;

                        UIButtonOffset offset = transform.GetChild (i).GetComponent<UIButtonOffset> ();
                        if (offset != null) {
                                offset.Init ();
                        }
                        UIButtonScale scale = transform.GetChild (i).GetComponent<UIButtonScale> ();
                        if (scale != null && scale.isStillPressed) {
                                scale.OnPress (false);
                        }
                }

				
                if (grid == null) {
                        grid = gameObject.GetComponent<UIGrid> ();
                }
                grid.Reposition ();
                UICenterOnChild centerChild = gameObject.GetComponent<UICenterOnChild> ();
                // Centering limits are set only when there are more than six items, using the
                // second and second-to-last. With 10 items, left is gridItems[1] and right is
                // gridItems[8]. With six or fewer, the previous limits stay as they were.
                if (centerChild != null && grid.gridItems != null && grid.gridItems.Count > 6) {
                        centerChild.centerOnLeft = grid.gridItems[1];
                        centerChild.centerOnRight = grid.gridItems[grid.gridItems.Count - 2];
                }
        }
		
        /// <summary>
        /// Activates the first child of each card whose world x lies between the two anchors,
        /// inclusive, and deactivates it for cards outside. Cards with no children are skipped, and
        /// the card root itself stays active either way.
        /// </summary>
        public void UpdateCardVisibility (Transform leftAnchor, Transform rightAnchor)
        {
                for (int i = 0; i < transform.childCount; i++) {
                        if (transform.GetChild (i).position.x < leftAnchor.position.x || transform.GetChild (i).position.x > rightAnchor.position.x) {
                                if (transform.GetChild (i).childCount > 0) {
                                        transform.GetChild (i).GetChild (0).gameObject.SetActive (false);
                                }
                        } else {
                                if (transform.GetChild (i).childCount > 0) {
                                        transform.GetChild (i).GetChild (0).gameObject.SetActive (true);
                                }
                        }
                }
        }
		
        /// <summary>
        /// Returns true as soon as any card with at least one child lies left of the anchor.
        /// Returns false for an empty strip.
        /// </summary>
        public bool LeftArrowVisibility (Transform leftAnchor)
        {
                for (int i = 0; i < transform.childCount; i++) {
                        if (transform.GetChild (i).position.x < leftAnchor.position.x && transform.GetChild (i).childCount > 0) {
                                return true;
                        }
                }
                return false;
        }
	
        /// <summary>
        /// Mirror of LeftArrowVisibility, for cards to the right of the anchor.
        /// </summary>
        public bool RightArrowVisibility (Transform rightAnchor)
        {
                for (int i = 0; i < transform.childCount; i++) {
                        if (transform.GetChild (i).position.x > rightAnchor.position.x && transform.GetChild (i).childCount > 0) {
                                return true;
                        }
                }
                return false;
        }
		
        /// <summary>
        /// Destroy is deferred to the end of the frame, so childCount does not shrink during the
        /// loop and each child is visited once. The children still count as children until then.
        /// </summary>
        public void ClearCards ()
        {
                for (int i = 0; i < transform.childCount; i++) {
                        Destroy (transform.GetChild (i).gameObject);
                }
        }
		
        /// <summary>
        /// Re-runs setup on every child whose name equals name. SetupCard renames views to the
        /// card's name, so this matches by card name, and every matching view is updated. Uses the
        /// three-count SetupCard.
        /// </summary>
        public void UpdateCard (string name, int num, int numIndDeck)
        {
                for (int i = 0; i < transform.childCount; i++) {
                        if (transform.GetChild (i).name.Equals (name)) {
                                transform.GetChild (i).GetComponent<SimpleCardView> ().SetupCard (name, num, numIndDeck);
                        }
                }
        }
		
        /// <summary>
        /// Same lookup as above. The four-argument SetupCard also shows the max-in-deck marker when
        /// updatingCollection is true and numInDeck is exactly 3.
        /// </summary>
        public void UpdateCard (string name, int num, int numInDeck, bool updatingCollection)
        {
                for (int i = 0; i < transform.childCount; i++) {
                        if (transform.GetChild (i).name.Equals (name)) {
                                transform.GetChild (i).GetComponent<SimpleCardView> ().SetupCard (name, num, numInDeck, updatingCollection);
                        }
                }
        }
		
        /// <summary>
        /// Has every child recompute its buy highlight against the current dust balance. Each child
        /// must carry a SimpleCardView.
        /// </summary>
        public void UpdateAvailability ()
        {
                for (int i = 0; i < transform.childCount; i++) {
                        transform.GetChild (i).GetComponent<SimpleCardView> ().UpdatePurchaseAvailability ();
                }
        }

        /// <summary>
        /// Plain card view, set up by name only, with no counts shown. With addingToCollection,
        /// isaNewCard also removes the name from the stored new-card list, so the new sticker
        /// appears once per card.
        /// </summary>
        public void AddCard (string name, bool addingToCollection = false)
        {
                GameObject card = Instantiate (cardPrefab, transform.position, transform.rotation)as GameObject;
                card.transform.parent = transform;
                card.transform.localPosition = new Vector3 (0f, 0f, cardZPos);
                card.transform.localScale = new Vector3 (1f, 1f, 1f);
                SimpleCardView scv = card.GetComponent<SimpleCardView> ();
                scv.SetupCard (name);
                if (addingToCollection && isaNewCard (name)) {
                        scv.ActivateNewObject ();
                        card.name = name;
                }
                
                // Points the card's drag contents at this strip's panel.
                UIDragPanelContents cont = card.GetComponent<UIDragPanelContents> ();
                cont.draggablePanel = draggablePanel;
        }

        /// <summary>
        /// Collection or deck card view with counts. It tells the swipe detector whether the card
        /// belongs to the collection. The prefab's existing UIButtonMessage is redirected to
        /// RemoveNewSticker. Two added UIButtonMessages send SwipeStarted on press and SwipeStopped
        /// on release to the card itself.
        /// </summary>
        public void AddCard (string name, int count, int countInDeck, bool addingToCollection)
        {
                GameObject card = Instantiate (cardPrefab, transform.position, transform.rotation)as GameObject;
                card.transform.parent = transform;
                card.transform.localPosition = new Vector3 (0f, 0f, cardZPos);
                card.transform.localScale = new Vector3 (1f, 1f, 1f);
                SimpleCardView scv = card.GetComponent<SimpleCardView> ();
                scv.SetupCard (name, count, countInDeck, addingToCollection);
                if (addingToCollection && isaNewCard (name)) {
                        scv.ActivateNewObject ();
                        card.name = name;

                }
                UIDragPanelContents cont = card.GetComponent<UIDragPanelContents> ();
                cont.draggablePanel = draggablePanel;
                card.GetComponent<SwipeToTransferDetector> ().isCollection = addingToCollection;

                card.GetComponent<UIButtonMessage> ().functionName = "RemoveNewSticker";
                UIButtonMessage beginSwipe = card.AddComponent<UIButtonMessage> ();
                beginSwipe.target = card;
                beginSwipe.functionName = "SwipeStarted";
                beginSwipe.trigger = UIButtonMessage.Trigger.OnPress;
                UIButtonMessage endSwipe = card.AddComponent<UIButtonMessage> ();
                endSwipe.target = card;
                endSwipe.functionName = "SwipeStopped";
                endSwipe.trigger = UIButtonMessage.Trigger.OnRelease;
            
        }

        /// <summary>
        /// Catalogue card view. It marks CardButtonControl as catalogue so taps go to catalogue
        /// selection, and it uses the three-count SetupCard that dims unowned cards.
        /// </summary>
        public void AddCard (string name, int count, int countInDeck)
        {
                GameObject card = Instantiate (cardPrefab, transform.position, transform.rotation)as GameObject;
                card.transform.parent = transform;
                card.transform.localPosition = new Vector3 (0f, 0f, cardZPos);
                card.transform.localScale = new Vector3 (1f, 1f, 1f);
                card.GetComponent<CardButtonControl> ().setToCatalogue ();
                SimpleCardView scv = card.GetComponent<SimpleCardView> ();
                scv.SetupCard (name, count, countInDeck);
                UIDragPanelContents cont = card.GetComponent<UIDragPanelContents> ();
                cont.draggablePanel = draggablePanel;
        }
    
		//Checks whether the card is in the stored list of new cards and removes it from that list
		public bool isaNewCard (string cardName)
		{
				bool returnVal = false;
				string tempsString = KeychainPrefs.GetString (DataKeys.NEW_CARDS_KEY, string.Empty);
				// An empty stored value splits into a list holding one empty string, which joins
				// back to an empty string, so a missing key is written back unchanged.
				List<string> tempsList = new List<string> (tempsString.Split ('|'));
				// Loops rather than calling Remove once, so every duplicate is removed. For
				// example, "A|B|A" with "A" becomes "B" and returns true.
				while (tempsList.Contains(cardName)) {
						returnVal = true;
						tempsList.Remove (cardName);
				}
				// Written back even when nothing matched.
				KeychainPrefs.SetString (DataKeys.NEW_CARDS_KEY, string.Join ("|", tempsList.ToArray ()));
				return returnVal;
		}
    
        /// <summary>
        /// Does nothing on an empty strip, leaving the direction and comparer untouched. Otherwise
        /// it stores the direction, installs the comparer on the grid and runs UpdateCardPositions,
        /// whose grid.Reposition call lays the cards out.
        /// </summary>
        public void Sort (SortType sortBy, bool lowToHigh)
        {
                if (transform.childCount == 0) {
                        return;
                }
                ascending = lowToHigh;

                if (sortBy == SortType.GemCost) {
                        grid.overrideSort = SortByCost;
                } else if (sortBy == SortType.Alphabetical) {
                        grid.overrideSort = SortByAlpha;
                } else if (sortBy == SortType.Rarity) {
                        grid.overrideSort = SortByRarity;
                }
                
                UpdateCardPositions ();
        }

        /// <summary>
        /// Orders by card.quntity, the number SimpleCardView shows as cost. Each card is looked up
        /// by the text of its name label, so both transforms need a SimpleCardView whose label
        /// names a known card. Equal costs compare as 0.
        /// </summary>
        public static int SortByCost (Transform t1, Transform t2)
        {
                SimpleCardView s1 = t1.GetComponent<SimpleCardView> ();
                Card c1 = CardUtil.GetCardForName (s1.cardViewName.text);
                
                SimpleCardView s2 = t2.GetComponent<SimpleCardView> ();
                Card c2 = CardUtil.GetCardForName (s2.cardViewName.text);
                
                if (ascending) {
                        return c1.quntity.CompareTo (c2.quntity);
                } else {
                        return c2.quntity.CompareTo (c1.quntity);
                }
        }
        /// <summary>
        /// Compares Card.name with string.Compare. Descending simply swaps the arguments.
        /// </summary>
        public static int SortByAlpha (Transform t1, Transform t2)
        {
                SimpleCardView s1 = t1.GetComponent<SimpleCardView> ();
                Card c1 = CardUtil.GetCardForName (s1.cardViewName.text);
                SimpleCardView s2 = t2.GetComponent<SimpleCardView> ();
                
                Card c2 = CardUtil.GetCardForName (s2.cardViewName.text);



                if (ascending) {
                        return string.Compare (c1.name, c2.name);
                } else {
                        return string.Compare (c2.name, c1.name);
                }
        }
        public static int SortByRarity (Transform t1, Transform t2)
        {

                SimpleCardView s1 = t1.GetComponent<SimpleCardView> ();
                Card c1 = CardUtil.GetCardForName (s1.cardViewName.text);
                SimpleCardView s2 = t2.GetComponent<SimpleCardView> ();
                Card c2 = CardUtil.GetCardForName (s2.cardViewName.text);

                // Equal rarities fall back to name order, always A to Z even when descending.
                // Otherwise the rarities' int values are compared, reversed when ascending is
                // false.
                if (c1.cardRarity == c2.cardRarity) {
                        return (string.Compare (c1.name, c2.name));
                }
                if (ascending) {
                        return ((int)c1.cardRarity).CompareTo ((int)c2.cardRarity);
                } else {
                        return ((int)c2.cardRarity).CompareTo ((int)c1.cardRarity);
                }

        }

        /// <summary>
        /// Parameterless entry point for UI buttons: flips the direction and resorts.
        /// </summary>
        public void ToggleSortDir ()
        {
                ToggleSortDir (true);
        }

        /// <summary>
        /// Flips sortAsc and the arrow sprite together. Passing resort false lets SortToggle reset
        /// the direction without a sort it would immediately repeat.
        /// </summary>
        public void ToggleSortDir (bool resort)
        {
                if (sortAsc) {
                        sortArrowSprite.spriteName = "arrow_left";
                        sortAsc = false;
                } else {
                        sortArrowSprite.spriteName = "arrow_right";
                        sortAsc = true;
                }

                if (resort) {
                        PerformSort ();
                }
        }
		
        /// <summary>
        /// Picks the sort from SortLabel's text, so that label holds the current sort mode. Any
        /// other text does nothing.
        /// </summary>
        public void PerformSort ()
        {
                if (SortLabel.text == "A-Z") {
                        print ("Sort by alpha " + (sortAsc ? "ascending" : "descending"));
                        Sort (SortType.Alphabetical, sortAsc);
                } else if (SortLabel.text == "COST") {
                        print ("Sort by cost " + (sortAsc ? "ascending" : "descending"));
                        Sort (SortType.GemCost, sortAsc);
                } else if (SortLabel.text == "RARITY") {
                        print ("Sort by rarity " + (sortAsc ? "ascending" : "descending"));
                        Sort (SortType.Rarity, sortAsc);
                }
        }

        /// <summary>
        /// Moves to the next sort mode and always sorts ascending: a descending state is first
        /// flipped back without resorting. From A-Z it goes to COST, then RARITY, then back to A-Z.
        /// The sort runs before the label changes, and SortDisplayLabel then shows the new mode,
        /// e.g. "SORT COST".
        /// </summary>
        public void SortToggle ()
        {

                if (!sortAsc) {
                        ToggleSortDir (false);
                }
						
                if (SortLabel.text == "A-Z") {
                        Sort (SortType.GemCost, sortAsc);
                        SortLabel.text = "COST";
                } else if (SortLabel.text == "COST") {
                        Sort (SortType.Rarity, sortAsc);
                        SortLabel.text = "RARITY";
				
                } else if (SortLabel.text == "RARITY") {
                        Sort (SortType.Alphabetical, sortAsc);
                        SortLabel.text = "A-Z";
                }
                SortDisplayLabel.text = "SORT " + SortLabel.text;
        }
}
