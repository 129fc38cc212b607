using UnityEngine;
using UnityEngine.UI;

// The in-game HUD: the minigame's time bar and the pause button.
public class HUDManager : MonoBehaviour
{
	public static HUDManager instance;

	[SerializeField] private Slider progressBar;

	private void Awake()
	{
		instance = this;
	}

	public void SetProgressBar(float ratio)
	{
		progressBar.gameObject.SetActive(true);
		progressBar.value = ratio;
	}

	public void HideProgress()
	{
		progressBar.gameObject.SetActive(false);
	}

	// The pause button.
	public void PausePressed()
	{
		GameStateManager.Instance.SetPaused(true);
		PanelManager.Instance.SwitchToScreen(PanelID.GameHUD, PanelID.Pause);
	}
}
