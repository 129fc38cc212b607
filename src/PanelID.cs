// The UI screens PanelManager switches on and off.
public enum PanelID
{
	MapHUD,
	Inventory,
	Popups,
	Settings,
	Shop,
	MinigamePopup,
	Allegiance,
	PledgeLeaderboard,
	ValreVo,
	GameHUD,
	Pause,
	GameOver,
}
