/*
 * Fills a grid with store buttons made from a prefab, parenting each button to this object and
 * linking it to the draggable panel. UpdateButtonPositions lays the grid out again. The arrow
 * checks report whether any populated child lies past a left or right anchor. ClearButtons
 * destroys every child and springs the panel back.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreItemAddControl : MonoBehaviour
{
    public GameObject storeButtonPrefab;
    public UIDraggablePanel draggablePanel;

    public List<SimpleStoreItemButton> storeButtons;
    UIGrid grid;
    Vector3 startPos;
	
	void Start()
	{
        grid = GetComponent<UIGrid>();
        // The panel's starting position, which ClearButtons compares against zero.
        startPos = draggablePanel.transform.localPosition;
	}

    public void UpdateButtonPositions()
    {
        if (grid == null)
                 grid = GetComponent<UIGrid>();
     
        grid.Reposition();
    }

    /// <summary>
    /// Only children that have children of their own count, and positions are compared in world x.
    /// </summary>
    public bool LeftArrowVisibility(Transform leftAnchor)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).position.x < leftAnchor.position.x && transform.GetChild(i).childCount > 0)
            {
                return true;
            }
        }
        return false; 
    }

    public bool RightArrowVisibility(Transform rightAnchor)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).position.x > rightAnchor.position.x && transform.GetChild(i).childCount > 0)
            {
                return true;
            }
        }
        return false;
    }

    public void ClearButtons()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Destroy waits until the end of the frame, so childCount does not shrink during the
            // loop. The arrow checks still see these children for the rest of the frame.
            Destroy(transform.GetChild(i).gameObject);
        }
        storeButtons = new List<SimpleStoreItemButton>();

        // When the panel did not start at the origin, it springs to a fixed position at strength
        // 100.
        if (startPos != Vector3.zero)
            SpringPanel.Begin(draggablePanel.gameObject, new Vector3(110, 40, -420), 100.0f);
    }

    public void AddButton(SimpleStoreItem newButton)
    {
        if (storeButtons == null)
            storeButtons = new List<SimpleStoreItemButton>();
        GameObject tempButton = Instantiate(storeButtonPrefab, transform.position, transform.rotation) as GameObject;
        tempButton.transform.parent = transform;
        // Buttons are stacked at the grid origin until UpdateButtonPositions repositions the grid.
        tempButton.transform.localPosition = new Vector3(0, 0, -50);
        tempButton.transform.localScale = new Vector3(1, 1, 1);

        tempButton.name = newButton.itemTitle;


        SimpleStoreItemButton tempButtonObject = tempButton.GetComponent<SimpleStoreItemButton>();
        tempButtonObject.SetupStoreButton(newButton);

        storeButtons.Add(tempButtonObject);


        UIDragPanelContents tempPanelContents = tempButton.GetComponent<UIDragPanelContents>();
        // Links the button to the panel so that dragging the button scrolls the list.
        tempPanelContents.draggablePanel = draggablePanel;
    }
}
