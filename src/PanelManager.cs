using UnityEngine;

// Switches the scene's UI screens (Panels) on and off by PanelID.
public class PanelManager : MonoBehaviour
{
	public static PanelManager Instance;

	public Panel[] panels;

	private void Awake()
	{
		Instance = this;
	}

	private Panel Get(PanelID id)
	{
		foreach (Panel p in panels)
			if (p != null && p.id == id)
				return p;
		return null;
	}

	public bool DoesScreenExist(PanelID id)
	{
		return Get(id) != null;
	}

	public bool IsScreenEnabled(PanelID id)
	{
		Panel p = Get(id);
		return p != null && p.gameObject.activeSelf;
	}

	public void EnableScreen(PanelID id)
	{
		Panel p = Get(id);
		if (p != null)
			p.gameObject.SetActive(true);
	}

	public void DisableScreen(PanelID id)
	{
		Panel p = Get(id);
		if (p != null)
			p.gameObject.SetActive(false);
	}

	// Screens have no closing animation here, so these turn the screen off at once like DisableScreen.
	public void DisableScreenInstant(PanelID id)
	{
		DisableScreen(id);
	}

	public void TurnOffScreenImmediately(PanelID id)
	{
		DisableScreen(id);
	}

	public void EnableOnlyScreen(PanelID id)
	{
		foreach (Panel p in panels)
			if (p != null)
				p.gameObject.SetActive(p.id == id);
	}

	public void SwitchToScreen(PanelID from, PanelID to)
	{
		DisableScreen(from);
		EnableScreen(to);
	}
}
