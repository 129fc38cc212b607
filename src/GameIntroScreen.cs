/*
 * Drives the title screen. Start shows the logo for the current language and falls back to the
 * English one. The buttons play the panel's load animation or switch to the overworld or the shop,
 * and Escape asks for confirmation before quitting.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameIntroScreen : GameStateObject {
	
	private const string kLastIntroCharacterPath = "last_intro_character_path";
	
	[SerializeField] private Animator panelAnim;
	[SerializeField] private LanguageToObjectWrapper[] gameLogos;
	[SerializeField] private PopupWindowUI popupManager;
	/// <summary>
	/// True while the quit popup is up, so repeated Escape presses don't queue more; either popup
	/// callback clears it.
	/// </summary>
	private bool showingQuitPopup = false;
	[SerializeField] private Transform characterAnchor;

	private LanguageToObjectWrapper defaultEnglishLogo;

	public void Start () {

		foreach (var item in gameLogos) {
			item.Screens.SetActive(false);
		}

		bool found = false;
		// Shows every logo that matches the language, and remembers the English entry in the same
		// pass for the fallback.
		for (int i = 0; i < gameLogos.Length; i++) {
			
			if (gameLogos[i].Language == LocManager.Instance.CurrentLanguage) {
				gameLogos[i].Screens.SetActive(true);
				found = true;
			}

			if (gameLogos[i].Language == LocManager.Languages.English) {
				defaultEnglishLogo = gameLogos[i];
			}
		}

		if (!found) {
			defaultEnglishLogo.Screens.SetActive(true);
		}
	}

	public void PlayButtonPressed() {
		// Restarts the Load state from its start on layer 0.
		panelAnim.Play("Load", 0, 0);
	}

	public void GoToOverworld() {
		GameStateManager.Instance.SetGameState(GameState.Overworld, false);
	}

	public void BtnShopPressed() {
		GameStateManager.Instance.SetGameState(GameState.Shop, false);
	}

	private void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && !showingQuitPopup) {
			// OnConfirmExitGame runs on confirm and OnPopupClosed on close, and each clears the
			// flag.
			var info = new PopupMessageBase.PopupInfo("QUIT", null, "Are you sure that you want to quit?", "OK", PopupWindowContainer.PopupIDs.YesNo, OnConfirmExitGame, OnPopupClosed);
			showingQuitPopup = true;
			popupManager.PopupOrQueue(info);
		}
	}

	void OnConfirmExitGame() {
		showingQuitPopup = false;
		Application.Quit();
	}

	void OnPopupClosed() {
		showingQuitPopup = false;
	}
}
