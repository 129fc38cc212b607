/*
 * Scene singleton giving access to the in-game screens and popup controller; Awake registers it
 * and hides the four screens, and Restart resets two of them. AdManager falls back to its
 * PopupController when no MapController instance exists.
 */
using BELMEZA.Minigame;
using UnityEngine;



public class GameAccessors : MonoBehaviour
{
	public static GameAccessors Instance;
	[SerializeField]
	private FasterScreen fasterScreen;
	[SerializeField]
	private GameInterstitial gameInterstitial;
	[SerializeField]
	private GameOverScreen gameOver;
	[SerializeField]
	private PauseScreen pauseScreen;
	[SerializeField]
	private PopupWindowUI popupController;
	public UICurrency uiCurrency;

	public FasterScreen FasterScreen
	{
		get
		{
			return this.fasterScreen;
		}
	}

	public GameInterstitial GameInterstitial
	{
		get
		{
			return this.gameInterstitial;
		}
	}

	public GameOverScreen GameOver
	{
		get
		{
			return this.gameOver;
		}
	}

	public PauseScreen PauseScreen
	{
		get
		{
			return this.pauseScreen;
		}
	}

	public PopupWindowUI PopupController
	{
		get
		{
			return this.popupController;
		}
	}

	private void Awake()
	{
		if (GameAccessors.Instance != null)
		{
			// A second instance throws here and leaves the first one registered.
			throw new UnityException("Instance of Game Accessors already exists!");
		}
        GameAccessors.Instance = this;
        FasterScreen.gameObject.SetActive(false);
        GameInterstitial.gameObject.SetActive(false);
        GameOver.gameObject.SetActive(false);
        PauseScreen.gameObject.SetActive(false);
	}

	public static void Restart()
	{
		// Unity's bool check also fails for a destroyed instance, so Restart then does nothing;
		// only FasterScreen and GameInterstitial are restarted.
		if (!GameAccessors.Instance)
		{
			return;
		}
        GameAccessors.Instance.FasterScreen.Restart();
        GameAccessors.Instance.GameInterstitial.Restart();
    }
}
