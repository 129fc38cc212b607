using BELMEZA.Minigame;

// The map's rail network: refreshes the shields of its stations (NodeMap.TrainStations). Off the map there are no
// stations and a refresh does nothing.
public class RailNetworkManager
{
	public static readonly RailNetworkManager Instance = new RailNetworkManager();

	public void RefreshAllStationsShields()
	{
		if (OverworldLogic.Instance == null)
			return;
		bool kidsMode = SaveState.GetBool("isKidsMode");
		foreach (OverworldStation station in OverworldLogic.Instance.NodeMap.TrainStations)
			station.RefreshShield(kidsMode);
	}
}
