using BELMEZA.Minigame;
using UnityEngine;

// The map scene's UI: its popups (pre-game, Dumbest-of-the-Dumb, safety bonus, messages), the token counter and the
// HUD's Quick Play.
public class MapController : MonoBehaviour
{
	public static MapController Instance;

	public PopupWindowUI popupController;
	public MinigamePopup minigamePopup;
	public DOTDPopup dotdPopup;
	public TrainSafetyUI trainSafetyUI;
	public UICurrency uiCurrency;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		RefreshKidsModeThings();
	}

	public void OnPressQuickPlay()
	{
		OverworldLogic.StartMinigame(RoundType.QuickPlay, MinigameType.None);
	}

	// Kids mode hides the score-multiplier ad, the shop's "+" and the station shields.
	public void RefreshKidsModeThings()
	{
		minigamePopup.RefreshKidsMode(SaveState.GetBool("isKidsMode"));
		uiCurrency.TryShowPlusButton(true);
		RailNetworkManager.Instance.RefreshAllStationsShields();
	}
}
