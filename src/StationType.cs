// The map's stations (OverworldStation.TotalStations = 11): one a world, and the mixed-round stations.
public enum StationType
{
	None = -1, // no station (an achievement without a location)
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
