using System;
using UnityEngine;
using UnityEngine.UI;

// The safety bonus screen the map shows after the safety game: the bonus now held, and OK back to the map.
public class TrainSafetyUI : MonoBehaviour
{
	[SerializeField] private Text bonusText;

	private Action onClosed;

	public void Show(Action _onClosed)
	{
		onClosed = _onClosed;
		bonusText.text = GameStateManager.Instance.SafetyBonus.ToString();
		gameObject.SetActive(true);
	}

	public void OKPressed()
	{
		gameObject.SetActive(false);
		Action closed = onClosed;
		onClosed = null;
		if (closed != null)
			closed();
	}
}
