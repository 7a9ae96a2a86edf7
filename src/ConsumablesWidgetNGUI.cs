/*
 * Keeps a label showing the count of one currency: Start fills it and registers the label with the
 * inventory manager, and OnEnable refreshes it when the manager and label exist.
 */
using UnityEngine;

public class ConsumablesWidgetNGUI : MonoBehaviour
{
    public UILabel countText;
    public CurrencyType currencyType;
    
    // debug
    public string origin;
    
    [HideInInspector]
    public System.Action onClick;

    void Start()
    {
        int count = InventoryManager.Instance.GetCurrencyCount(currencyType);
        countText.text = count.ToString();
        InventoryManager.instance.RegisterCurrencyText(currencyType, countText);
    }
    
    void OnEnable()
    {
        if (InventoryManager.instance != null && countText != null)
        {
            countText.text = InventoryManager.instance.GetCurrencyCount(currencyType).ToString();
        }
    }
	
	void OnClick()
	{
		// onClick is optional, so with no handler a click does nothing.
		if (onClick != null)
		{
			onClick();
		}
	}
}
