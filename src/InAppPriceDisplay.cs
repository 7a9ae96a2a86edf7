/*
 * Fills a UILabel for a product identifier from Update. Update either ends loading once an
 * identifier is set or, while still loading, refreshes the label every quarter second.
 */
using System;
using UnityEngine;


public class InAppPriceDisplay : MonoBehaviour
{
    private const float TextUpdateInterval = .25f;
    public UILabel Target;

    private string productIdentifier;
    public string ProductIdentifier
    {
        get{ return productIdentifier; }
        // Assigning an identifier, even the same one, restarts loading and re-enables the
        // component so Update runs again.
        set
        {
            productIdentifier = value;
            this.loading = true;
            this.enabled = true;
        }
    }
    private int loadingStage;
    private readonly string[] LoadingStages = new string[] { ".", "..", "...", ".." };

    private bool loading = true;
    /// <summary>
    /// Starting at the interval makes the first loading frame update the label at once instead of
    /// waiting a quarter second.
    /// </summary>
    private float timeSinceTextSwitch = TextUpdateInterval;

    private void Start()
    {
        Target.text = string.Empty;
    }

    private void Update()
    {
        if (this.loading)
        {
            if (!String.IsNullOrEmpty(productIdentifier))
            {
                this.loading = false;
                String localizedPriceUponPurchase = string.Empty;
                
                // The label is set and the component disabled only when this price text is
                // non-empty; otherwise loading is already cleared and the label keeps its current
                // text.
                if (localizedPriceUponPurchase.Length > 0)
                {
                    this.loading = false;
                    Target.text = localizedPriceUponPurchase;
                    this.enabled = false;
                }
            }
        }
        
        if (this.loading)
        {
            timeSinceTextSwitch += Time.deltaTime;
            if (timeSinceTextSwitch > TextUpdateInterval)
            {
                timeSinceTextSwitch = 0f;
                if (String.IsNullOrEmpty(productIdentifier))
                {
                    Target.text = string.Empty;
                }
                else
                {
                    // Cycles through the four entries with wrap-around: starting from 0 the label
                    // shows "..", "...", "..", "." and repeats.
                    loadingStage += 1;
                    if (loadingStage >= LoadingStages.Length)
                    {
                        loadingStage = 0;
                    }
                    Target.text = LoadingStages[loadingStage];
                }
            }
        }
    }
}
