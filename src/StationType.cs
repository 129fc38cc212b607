// The map's stations (OverworldStation.TotalStations = 11): one a world, and the mixed-round stations.
public enum StationType
{
	Extreme,
	Medieval,
	Outdoors,
	Rio,
	Track,
	Space,
	Water,
	Winter,
	School,
	DumbestOfTheDumb,
	Hatches,
}
