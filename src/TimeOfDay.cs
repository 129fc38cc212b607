// The map's time of day (OverworldLogic: 07:00-17:59 local time is Day); saved as an int in PlayerPrefs "TimeOfDayLast".
public enum TimeOfDay
{
	Day,
	Night,
}
