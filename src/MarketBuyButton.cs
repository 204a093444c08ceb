/*
 * Shows whether the player can afford an item by setting the button background to full alpha when
 * they can and 0.4 alpha when they can't. It caches the last state for CanAfford.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;

public class MarketBuyButton : RGMonoBehaviour
{
    private bool canAffordToBuy;
    private bool hasSetInitialState;

    [SerializeField]
    Image buttonBackground;

    void Start()
    {
        hasSetInitialState = false;
    }

    void HighlightButton()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(1f);
    }

    void NotEnoughCurrencyState()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(0.4f);
    }

    /// <summary>
    /// Updates button state
    /// </summary>
    /// <param name="canAfford">If player CAN afford to buy, this value must be true</param>
    public void SetAffordState(bool canAfford)
    {        
        // Skips repeated calls with an unchanged state. hasSetInitialState makes the first call
        // apply even though canAffordToBuy starts false.
        if(canAffordToBuy == canAfford && hasSetInitialState)
        {
            return;
        }

        hasSetInitialState = true;
        canAffordToBuy = canAfford;
        
        if (canAffordToBuy)
        {
            HighlightButton();
        }
        else
        {
            NotEnoughCurrencyState();
        }            
    }

    public bool CanAfford()
    {
        return canAffordToBuy;
    }
}
