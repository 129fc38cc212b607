using UnityEngine;
using UnityEngine.Events;

// Shows its popupInfo (its message filled in by the screen that owns it) through the popup window UI; the popup's
// buttons call the onConfirm / onCancel listeners the scene wires.
public class PopupWindowNotifierWithPopulate : MonoBehaviour
{
	public PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(string.Empty, null, string.Empty, "OK", PopupWindowContainer.PopupIDs.YesNo);
	public PopupWindowUI popupController;
	public UnityEvent onConfirm = new UnityEvent();
	public UnityEvent onCancel = new UnityEvent();

	public void ShowPopup()
	{
		popupInfo.confirmCallback = onConfirm.Invoke;
		popupInfo.cancelCallback = onCancel.Invoke;
		popupController.PopupOrQueue(popupInfo);
	}
}
