// A gesture TouchGestures recognises.
public enum GestureTypes
{
	None,
	Tap,
	SwipeUp,
	SwipeDown,
	SwipeLeft,
	SwipeRight,
}
