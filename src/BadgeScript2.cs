/*
 * Shows an inventory count on a badge. UpdateInventory forwards the count to UpdateCount, which
 * writes the number and shows the badge when the count is positive.
 */
using UnityEngine;

public class BadgeScript2 : InventoryListener {

    public UILabel numberSpriteText;
    public InventoryManager.ComsumableType consumableType;
    public GameObject badgeGroup;

    // Use this for initialization
    void Start() {

    }

    public void UpdateCount(int count)
    {
        if(count > 0){
            numberSpriteText.text = count.ToString();
            badgeGroup.transform.localScale = Vector3.one;
        }else {
            // A zero or negative count hides the badge by scaling it to zero, and the label keeps
            // its last text.
            badgeGroup.transform.localScale = Vector3.zero;
        }
    }

    void OnEnable(){
    }

    public override void UpdateInventory(int count)
    {
        UpdateCount(count);
    }
}
