// The map HUD's MapHUD component joined to the map: the shop and no-ads buttons, the EVENTS button, the
// free-tokens (offerwall) button with its Show/Hide animator and the NEW tags of the achievements and cards; MapHUD.Init
// runs as the scene loads, before the HUD first shows.
using UnityEngine;
using UnityEngine.UI;

public static class MapHudHost
{
	// From the end of Overworld.BuildUI, once every panel and HUD button is in.
	public static void Build(Transform hud)
	{
		var mapHud = hud.gameObject.AddComponent<MapHUD>();
		Button watchAd = Scenes.Button(hud, "Btn_FreeTokens", "FREE TOKENS", mapHud.ShowFreeTokenAd);
		watchAd.gameObject.AddComponent<Animator>().AddState("Show", 0.3f).AddState("Hide", 0.3f)
			.AddTransition("Show", "Show").AddTransition("Hide", "Hide").DefaultState("Hide");
		mapHud.Set("shopButtonParent", hud.Find("ShopButton").gameObject).Set("noAdsButtonParent", hud.Find("NoAdsButton").gameObject)
			.Set("watchAdButton", watchAd).Set("eventsButton", hud.Find("Events/Btn_Events").GetComponent<Button>())
			.Set("achievementsNewTag", Scenes.Label(hud.Find("Btn_Achievements"), "Txt_AchievementsNew", "NEW").gameObject)
			.Set("cardsNewTag", Scenes.Label(hud, "Txt_CardsNew", "NEW CARDS").gameObject);
		mapHud.Init();
	}
}
