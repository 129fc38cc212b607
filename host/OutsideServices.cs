// The outside services' objects: the store (IAPManager) and remote settings kept through every scene, the map's shop
// panel with its ways in, and the round scene's cross promotion (its list is Resources/CrossPromoData).
using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static class OutsideServices
{
	// At the program's start: the remote settings file (none: no settings) and whether the ad network has ads.
	public static void Start(HostOptions options)
	{
		RemoteSettings.SettingsFile = options.remoteSettings;
		IronSource.Restart(options.adsFill);
	}

	public static void Persistent()
	{
		if (IAPManager.Instance == null)
			new GameObject("IAPManager", typeof(IAPManager));
		if (Object.FindObjectOfType<RemoteSettingsHandler>() == null)
			new GameObject("RemoteSettingsHandler", typeof(RemoteSettingsHandler));
	}

	// The shop (PanelID.Shop): the store's four items, the shield bonus and restore. The HUD's shop and no-ads buttons
	// (under ShopButton and NoAdsButton, MapHUD's shopButtonParent and noAdsButtonParent) and the token "+" open it.
	public static GameObject Shop(GameObject page, GameObject hud, UICurrency currency)
	{
		StandIn.RegisterPrefab("UI/OverworldBackground", () => Scenes.UI(null, "OverworldBackground", typeof(Image)));
		Transform t = page.transform;
		var shop = page.AddComponent<GameShopScreen>();
		Scenes.Label(t, "Txt_Title", "SHOP");
		Transform shields = Scenes.UI(t, "Shields").transform;
		for (int i = 1; i <= OverworldStation.StationShieldsToEarnToken; i++)
			Scenes.UI(Scenes.UI(shields, "Shield_" + i, typeof(Image)).transform, "Filled", typeof(Image)).GetComponent<Image>().enabled = false;
		shop.Set("victoriesParent", shields)
			.Set("collectTokensButton", Scenes.Button(t, "Btn_CollectTokens", "COLLECT 3 TOKENS", shop.CollectBonusTokenPressed))
			.Set("restorePurchasesButton", Scenes.Button(t, "Btn_RestorePurchases", "RESTORE PURCHASES", shop.OnRestorePurchasesPressed))
			.Set("pileOTokensButton", Item(t, "PileOTokens", "5 TOKENS", IAPManager.kProductPileOTokens))
			.Set("mountainOTokensButton", Item(t, "MountainOTokens", "75 TOKENS", IAPManager.kProductMountainOTokens))
			.Set("kidsModeButton", Item(t, "KidsMode", "KIDS MODE", IAPManager.kProductKidsMode))
			.Set("removeAdsButton", Item(t, "RemoveAds", "NO ADS", IAPManager.kProductRemoveAds));
		Scenes.Button(t, "Btn_ShopBack", "BACK", () => PanelManager.Instance.SwitchToScreen(PanelID.Shop, PanelID.MapHUD));

		UnityAction open = () => PanelManager.Instance.SwitchToScreen(PanelID.MapHUD, PanelID.Shop);
		Scenes.Button(Scenes.UI(hud.transform, "ShopButton").transform, "Btn_Shop", "SHOP", open);
		Scenes.Button(Scenes.UI(hud.transform, "NoAdsButton").transform, "Btn_NoAds", "NO ADS", open);
		currency.PlusButton.GetComponent<Button>().onClick.AddListener(open);
		return page;
	}

	// A store item: its codeless IAP button (the listener hears its answers) and the "PURCHASED" mark beside it.
	static Button Item(Transform parent, string name, string label, string productId)
	{
		Transform item = Scenes.UI(parent, "Item_" + name).transform;
		Scenes.Label(item, "PurchasedText", "PURCHASED").gameObject.SetActive(false);
		GameObject go = Scenes.UI(item, "Btn_" + name, typeof(Image), typeof(Button));
		Scenes.Label(go.transform, "Txt_Label", label);
		var iap = go.AddComponent<IAPButton>();
		iap.productId = productId;
		var listener = go.AddComponent<IAPButtonListener>();
		iap.onPurchaseComplete.AddListener(listener.OnPurchaseComplete);
		iap.onPurchaseFailed.AddListener(listener.OnPurchaseFailed);
		var button = go.GetComponent<Button>();
		button.onClick.AddListener(listener.OnPressed);
		return button;
	}

	// The cross promotion: the icon (tapped, it opens the panel) and the panel (its link, or close), hidden at first.
	public static void Promo(CrossPromo promo, Transform canvas)
	{
		GameObject icon = canvas.Find("CrossPromoIcon").gameObject, panel = canvas.Find("CrossPromoPanel").gameObject;
		Scenes.Button(icon.transform, "Btn_CrossPromoIcon", "NEW GAME!", promo.ShowPanel);
		Scenes.Button(panel.transform, "Btn_CrossPromoGet", "GET IT", promo.OpenPanelLink);
		Scenes.Button(panel.transform, "Btn_CrossPromoClose", "X", promo.HidePanel);
		promo.Set("promoDataCollection", Resources.Load<CrossPromoDataCollection>("CrossPromoData"))
			.Set("panelimage", Scenes.UI(panel.transform, "PromoImage", typeof(Image)).GetComponent<Image>());
		icon.SetActive(false);
		panel.SetActive(false);
	}
}
