using UnityEngine;

// The touch input of the camera it sits on: taps on world objects (TouchableObject) go through only while it is
// enabled, so disabling it (OverworldLogic.TryBlockInput) makes the map untappable.
public class TouchCamera : MonoBehaviour
{
}
