/*
 * Runs the store panel. OnEnable hides the currency plus button, subscribes to purchase
 * completion, saves a store-accessed flag, refreshes the display and spawns a background;
 * OnDisable undoes the subscription, shows the plus button again based on IAP readiness and
 * destroys the background. Refresh redraws the shield progress pips, checks the four product
 * buttons, and swaps the ad-free and kids-mode buttons for purchased labels. Collecting the bonus
 * adds tokens and resets the shields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using BELMEZA;
using BELMEZA.Minigame;
using DG.Tweening;

public class GameShopScreen : GameStateObject
{
#pragma warning disable 0649
	[SerializeField]
	private Button restorePurchasesButton;
	[SerializeField]
	private Button collectTokensButton;
	[SerializeField]
	private Transform victoriesParent;
	[SerializeField]
	private Button removeAdsButton;
	[SerializeField]
	private Button kidsModeButton;
	[SerializeField]
	private Button pileOTokensButton;
	[SerializeField]
	private Button mountainOTokensButton;
#pragma warning restore 0649

	GameObject background;

	void OnEnable()
	{
		restorePurchasesButton.gameObject.SetActive(false);
		MapController.Instance.uiCurrency.PlusButton.SetActive(false);

		// This subscription is paired with the removal in OnDisable, so a hidden shop never
		// refreshes on purchases.
		IAPManager.Instance.onPurchaseComplete += OnPurchaseComplete;

		SaveState.Save("store_accessed", true);
		SaveState.Flush();

		Refresh();

		background = OverworldLogic.SpawnUIBackground(transform);
	}

	void OnDisable()
	{
		IAPManager.Instance.onPurchaseComplete -= OnPurchaseComplete;

		// The plus button comes back only when IAP reports ready.
		MapController.Instance.uiCurrency.PlusButton.SetActive(IAPManager.Instance.ready);
		Destroy(background);
	}

	/// <summary>
	/// Called when the Restore Purchases button is pressed,
	/// </summary>
	public void OnRestorePurchasesPressed()
	{
		restorePurchasesButton.gameObject.SetActive(false);
	}

	private void OnPurchaseComplete(Product product)
	{
		Refresh();
	}

	/// <summary>
	/// Also runs after every completed purchase, so the purchased labels appear right after buying.
	/// </summary>
	void Refresh()
	{
		RefreshBonusTokenItem();

		SetButtonPriceText(removeAdsButton);
		SetButtonPriceText(kidsModeButton);
		SetButtonPriceText(pileOTokensButton);
		SetButtonPriceText(mountainOTokensButton);


        // Each owned item hides its buy button and shows the sibling PurchasedText in its place.
        var hasAdFreeMode = SaveState.GetBool("hasAdFreeMode");
            
        removeAdsButton.gameObject.SetActive(!hasAdFreeMode);
        removeAdsButton.transform.parent.Find("PurchasedText").gameObject.SetActive(hasAdFreeMode);

        bool toggleOn = SaveState.GetBool("isKidsMode");
        // Kids mode on - show purchased.
        kidsModeButton.gameObject.SetActive(!toggleOn);
        kidsModeButton.transform.parent.Find("PurchasedText").gameObject.SetActive(toggleOn);
    }

    private void RefreshBonusTokenItem()
	{
		int shieldCount = StationUnlockables.GetTotalShieldCount();
		shieldCount = Mathf.Min(shieldCount, OverworldStation.StationShieldsToEarnToken);  // Cap at 6, though we probably won't ever have this many.

		victoriesParent.gameObject.SetActive(true);
		collectTokensButton.gameObject.SetActive(false);
		// The first shieldCount children show their Filled image and the rest show their empty
		// image; with 2 shields, children 0 and 1 are filled.
		for (int i = 0; i < victoriesParent.childCount; i++)
		{
			Transform child = victoriesParent.GetChild(i);

			bool enabled = i < shieldCount;

			child.GetComponent<Image>().enabled = !enabled;
			child.Find("Filled").GetComponent<Image>().enabled = enabled;
		}
	}

    /// <summary>
    /// Checks in order for an IAPButton, a product matching its id and a child Text, and logs an
    /// error and stops at the first one missing.
    /// </summary>
    private void SetButtonPriceText(Button button)
    {
	    IAPButton iap = button.GetComponent<IAPButton>();
	    if (iap == null)
	    {
		    Debug.LogError(button.name + " does not contain an IAPButton");
		    return;
	    }

	    Product prod = IAPManager.Instance.GetProduct(iap.productId);
	    if (prod == null)
	    {
		    Debug.LogError("Failed to find product from id " + iap.productId);
		    return;
	    }
    
	    Text priceText = button.GetComponentInChildren<Text>();
	    if (priceText == null)
	    {
		    Debug.LogError("Failed to set price text, text was not found in " + button.name);
		    return;
	    }
    }

	public void CollectBonusTokenPressed()
	{
		// Grants 3 tokens, then resets the shields so progress toward the next bonus starts again;
		// Refresh redraws the emptied pips.
		Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, 3);
		
		// Reset all evidence shields.
		OverworldStation.ResetAllShields();

		Refresh();
	}

	public static bool hasSeenIapMenuBillboard = false;
}
