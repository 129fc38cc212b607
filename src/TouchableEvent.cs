using BELMEZA.Minigame;
using UnityEngine.Events;

// A world object whose tap (see TouchableObject: map input on, no UI under the pointer) invokes onInteract, as a
// Button's onClick does for UI (the map characters' taps).
public class TouchableEvent : TouchableObject
{
	public UnityEvent onInteract = new UnityEvent();

	protected override void OnInteract()
	{
		onInteract.Invoke();
	}
}
