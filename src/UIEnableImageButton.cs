/*
 * Swaps an NGUI sprite for hover, press and enabled states. The button's enabled state lives on
 * its collider, so turning it off also stops input.
 */
using UnityEngine;

/// <summary>
/// Simple button script that swaps the sprite based on the button state.
/// </summary>

[AddComponentMenu("Brinerex NGUI/UI/Enable Image Button")]
[ExecuteInEditMode]
public class UIEnableImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
	
	public bool isEnabled
    {
        get
        {
            // A missing collider reads as disabled. The setter does nothing without a collider and
            // changes the sprite only when the state actually flips.
            Collider col = GetComponent<Collider>();
            return col && col.enabled;
        }
		
        set
        {
            Collider col = GetComponent<Collider>();
            
			if (!col) 
				return;
            
			if (col.enabled != value)
            {
                col.enabled = value;
                target.spriteName = value ? normalSprite : disabledSprite;
            }
        }
    }
    
	void OnEnable()
	{
		Collider col = GetComponent<Collider>();
		if (target != null)
			target.spriteName = (col && !col.enabled) ? disabledSprite : (UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite);
	}

    
	void Start()
	{
		 // Automatically choose the first sprite if no target was specified
        if (target == null)
            target = GetComponentInChildren<UISprite>();
	}

    void OnHover(bool isOver)
    {
        // Checks the component's own enabled flag, not isEnabled.
        if (enabled && target != null)
        {
            target.spriteName = isOver ? hoverSprite : normalSprite;
            // MakePixelPerfect resizes the widget to the new sprite's native size, so the sprites
            // for different states may differ in size.
            target.MakePixelPerfect();
        }
    }

    void OnPress(bool pressed)
    {
        if (enabled && target != null)
        {
            // On release it always returns to the normal sprite, even while the pointer is still
            // over the button.
            target.spriteName = (pressed ? pressedSprite : normalSprite);
            target.MakePixelPerfect();
        }
    }
}
