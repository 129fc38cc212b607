using UnityEngine;

// One UI screen that PanelManager switches on and off by its id.
public class Panel : MonoBehaviour
{
	public PanelID id;
}
