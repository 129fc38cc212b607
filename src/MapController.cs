using BELMEZA.Minigame;
using UnityEngine;

// The map scene's UI: its popups (pre-game, Dumbest-of-the-Dumb, safety bonus, messages), the token counter and the
// HUD's Quick Play, and the tournament round.
public class MapController : MonoBehaviour
{
	public static MapController Instance;

	public PopupWindowUI popupController;
	public MinigamePopup minigamePopup;
	public DOTDPopup dotdPopup;
	public TrainSafetyUI trainSafetyUI;
	public UICurrency uiCurrency;
	public PledgeAllegiancePopup pledgeAllegiancePopup;
	public GameObject mallButton;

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

	// A tournament entry's round: minigames from every world; its score goes to ValreVoManager when the round ends.
	public void PlayTournament()
	{
		OverworldLogic.StartMinigame(RoundType.Tournament, MinigameType.None);
	}

	// Kids mode hides the score-multiplier ad, the shop's "+" and the station shields.
	public void RefreshKidsModeThings()
	{
		minigamePopup.RefreshKidsMode(SaveState.GetBool("isKidsMode"));
		uiCurrency.TryShowPlusButton(true);
		RailNetworkManager.Instance.RefreshAllStationsShields();
	}
}
