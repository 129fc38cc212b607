using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.UI;

// The Dumbest-of-the-Dumb station's pre-game popup: best score and stars of its mixed round, Play and Back.
public class DOTDPopup : MonoBehaviour
{
	[SerializeField] private Text bestScoreText;
	[SerializeField] private Text starsText;

	public void Show()
	{
		bestScoreText.text = SaveState.GetInt(SaveState.ToMinigameKey(RoundType.DumbestOfTheDumb, MinigameType.None, "highscore")).ToString();
		starsText.text = Mathf.Max(Unlockables.station.GetStarsHighscore(StationType.DumbestOfTheDumb), 0) + "/3";
		PanelManager.Instance.DisableScreen(PanelID.MapHUD);
		gameObject.SetActive(true);
	}

	public void PlayPressed()
	{
		OverworldLogic.StartMinigame(StationType.DumbestOfTheDumb);
	}

	public void BackPressed()
	{
		gameObject.SetActive(false);
		PanelManager.Instance.EnableScreen(PanelID.MapHUD);
	}
}
