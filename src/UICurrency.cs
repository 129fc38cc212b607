/*
 * Shows the token balance while enabled. OnEnable subscribes to currency changes and reads the
 * current amount, and OnDisable unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

// The token counter, with its "+" button that opens the shop.
public class UICurrency : MonoBehaviour
{
	public GameObject PlusButton;
	[SerializeField] private Text amountText;

	private void OnEnable()
	{
		Inventory.Currencies.AmountChangedEvent += OnAmountChanged;
		amountText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens).ToString();
	}

	private void OnDisable()
	{
		Inventory.Currencies.AmountChangedEvent -= OnAmountChanged;
	}

	private void OnAmountChanged(Inventory.CurrencyTypes type, int newAmount, int oldAmount)
	{
		// Changes to other currencies are ignored.
		if (type == Inventory.CurrencyTypes.Tokens)
			amountText.text = newAmount.ToString();
	}

	public void TryShowPlusButton(bool show)
	{
		// Kids mode hides the button even when show is true.
		PlusButton.SetActive(show && !SaveState.GetBool("isKidsMode"));
	}
}
