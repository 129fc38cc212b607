using UnityEngine;

public class RegionDetect
{
	const string playerPrefsKey_Region = "Region";

	public enum Regions
	{
		Unknown = 0,
		US, // United States
		CA, // Canada
		AU, // Australlia
		GB, // Great Britain
		BE, // Belgium
		NZ, // New Zealand
		ES, // Spain
		MX, // Mexico
		HK, // Hong Kong
		CN, // China
		TW, // Taiwan
		TH, // Thailand
		JP, // Japan
		BR, // Brazil
		FR, // France
		DE, // Germany
		NL, // Netherlands
		IT, // Italy
		RU, // Russia
		CH, // Switzerland
		AR, // Argentina
		BO, // Bolivia
		CL, // Chile
		CO, // Columbia
		PA, // Panama
		PR, // Puerto Rico
		UY, // Uruguay
		VE, // Venezuela
		PE, // Peru
		Count
	}

	private static Regions currentRegion = Regions.Unknown;

	public static Regions GetRegion()
	{
		// Unknown doubles as "not resolved yet", so an unmatched code repeats the Java lookup on
		// every call.
		if (currentRegion == Regions.Unknown)
		{
			// Attempt to fill playerPrefsKey_Region
			GetAndroidRegion();

			// Get region from playerPrefs
			string regionStr = PlayerPrefs.GetString(playerPrefsKey_Region).ToUpper();

			// Iterate through all regions looking for a match
			for (Regions region = Regions.US; region < Regions.Count; region++)
			{
				if (region.ToString() == regionStr)
				{
					currentRegion = region;
					break;
				}
			}

			// The raw upper-cased code is also stored under "Reg", even when no region matched.
			PlayerPrefs.SetString("Reg", regionStr);
		}

		return currentRegion;
	}

	/// <summary>
	/// Attempts to get the device's current region using a java call on android.
	/// </summary>
	private static void GetAndroidRegion()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		using AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
		using AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
		string regionCode = defaultLocale.Call<string>("getCountry");
		// Overwrites any stored "Region" value on every lookup.
		PlayerPrefs.SetString(playerPrefsKey_Region, regionCode);
	}
}
