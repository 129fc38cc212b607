/*
 * Connects a purchase button to IAPManager. The button registers with IAPManager while enabled and
 * is locked once pressed. The purchase outcome is forwarded to IAPManager, which re-enables the
 * button, and a success or failure popup is queued through the map's popup controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Purchasing = UnityEngine.Purchasing;


[RequireComponent(typeof(Purchasing.IAPButton))]
public class IAPButtonListener : MonoBehaviour //Put this script on a button game object and attach the IAPButton
{
	Button button;
	public Purchasing.IAPButton iAPButton { get; private set; }

	/// <summary>
	/// Button is looked up without a RequireComponent, so it must exist on the same object.
	/// </summary>
	void Awake() {
		button = GetComponent<Button>();
		iAPButton = GetComponent<Purchasing.IAPButton>();
	}

	void OnEnable() {
		IAPManager.Instance.AddButton( this );
	}

	void OnDisable() {
		IAPManager.Instance.RemoveButton( this );
	}

	/// <summary>
	/// The button is unlocked again after OnPressed disabled it.
	/// </summary>
	public void OnPurchaseComplete( Purchasing.Product product ) {
		IAPManager.Instance.OnPurchaseComplete( product );

		button.interactable = true;

		PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo( "Success!", null, GetPurchaseCompleteMessage(product), "OK" );
		MapController.Instance.popupController.PopupOrQueue( popup );

	}

	public void OnPurchaseFailed( Purchasing.Product product, Purchasing.PurchaseFailureReason reason ) {
		IAPManager.Instance.OnPurchaseFailed( product, reason );

		button.interactable = true;

		// Cancelled shouldn't be popped up
		if (reason != Purchasing.PurchaseFailureReason.UserCancelled) {
			// A cancelled purchase gives no popup; any other failure gets a message based on its
			// reason.
			PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo( "Purchase Failed!", null, GetPurchaseFailedMessage( reason ), "OK" );
			MapController.Instance.popupController.PopupOrQueue( popup );
		}
	}

	string GetPurchaseCompleteMessage( Purchasing.Product product ) {

		switch(product.definition.id) {
			case "au.com.jalletra.dumbwaystodie2.skus.tokenbundle1":
				return "Congratulations! You now have 5 extra tokens to spend at the Dumbest of the Dumb";
			case "au.com.jalletra.dumbwaystodie2.skus.tokensbundle2":
				return "Congratulations! You now have a massive 75 extra tokens to spend at the Dumbest of the Dumb";
			case "au.com.jalletra.dumbwaystodie2.skus.kidsmode":
				return "Congratulations! You now have kids mode enabled.";
			case "au.com.jalletra.dumbwaystodie2.skus.adfree":
				return "Congratulations! You will now never see any ads ever again.";
			// An unknown product id logs an error and falls back to the store's localized product
			// title.
			default:
				Debug.LogError("Unhandled product " + product.definition.id);
				return "Congratulations! You have successfully purchased " + product.metadata.localizedTitle;
		}
	}

	string GetPurchaseFailedMessage( Purchasing.PurchaseFailureReason reason ) {

		switch (reason) {
			case Purchasing.PurchaseFailureReason.PaymentDeclined:
				return "Sorry, the purchase failed! Your payment was declined";
			case Purchasing.PurchaseFailureReason.DuplicateTransaction:
				return "You have already purchased this item before! Try click the restore purchases button first";
			default:
				return string.Format( "Sorry! An internal error occurred ({0})", reason.ToString() );
		}
	}

	/// <summary>
	/// Prevents repeated taps until the purchase completes or fails.
	/// </summary>
	public void OnPressed() {
		button.interactable = false;
	}

}
