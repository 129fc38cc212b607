using UnityEngine;
using UnityEngine.UI;

// The Dumbest-of-the-Dumb part of the game-over screen: its character, and the notices about a new character and
// the token a replay costs (confirming spends it and plays again).
public class DOTDGameOverScreen : MonoBehaviour
{
	public enum NotificationType
	{
		CharacterUnlock,
		NotEnoughTokens,
		PlayCostsTokens,
	}

	[SerializeField] private GameObject character;
	[SerializeField] private GameObject notification;
	[SerializeField] private Text notificationText;
	[SerializeField] private GameObject cancelButton;

	private GameOverScreen gameOverScreen;
	private NotificationType shown;

	public void Show(GameOverScreen screen)
	{
		gameOverScreen = screen;
		character.SetActive(true);
	}

	public void Close()
	{
		character.SetActive(false);
		notification.SetActive(false);
	}

	public void ShowNotification(NotificationType type)
	{
		shown = type;
		switch (type)
		{
			case NotificationType.CharacterUnlock:
				notificationText.text = "You unlocked a new character!";
				break;
			case NotificationType.NotEnoughTokens:
				notificationText.text = "You need a token to play again.";
				break;
			case NotificationType.PlayCostsTokens:
				notificationText.text = string.Format("Playing again costs {0} token.", 1);
				break;
		}
		cancelButton.SetActive(type == NotificationType.PlayCostsTokens);
		notification.SetActive(true);
	}

	// The notice's buttons.
	public void NotificationConfirmPressed()
	{
		notification.SetActive(false);
		if (shown == NotificationType.PlayCostsTokens)
			gameOverScreen.PlayAgain(true, true);
	}

	public void NotificationCancelPressed()
	{
		notification.SetActive(false);
	}
}
