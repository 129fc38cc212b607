// Converts saves of a layout older than MetaSystem's save version. No older layout is known to this build, so there is
// never old data to convert and MetaSystem sets first-time values instead.
public static class SaveDataConverter
{
	public static bool CheckForOldSaveData()
	{
		return false;
	}
}
