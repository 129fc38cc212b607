/*
 * Declares the request and reply shapes for player-created tournaments, prize and requirement
 * lists, developer tournaments and tournament series, along with the Inspector data that the admin
 * methods on ValreVoManager read. Those admin methods check that their Inspector arrays or fields
 * are filled in and write a line to the on-screen console when they are not. Requirement
 * subclasses each get a separate Inspector array. Dates here are long millisecond counts from the
 * 1970 UTC epoch, the form DateToLong produces.
 */
using UnityEngine;

public partial class ValreVoManager
{
	#region Player Tournament ////////////////////////////////////////////////
	#region AddPlayerTournament

	[System.Serializable]
	public class AddPlayerTournament
	{
		public AddPlayerTournamentRequest addPlayerTournamentRequest;
	}
	[System.Serializable]
	public class AddPlayerTournamentRequest
	{
		/// <summary>
		/// Milliseconds since 1970 UTC, as DateToLong gives. For example, a DateTime one minute
		/// past the epoch becomes 60000.
		/// </summary>
		public long dateEnd;
		public long dateStart;
		public string description;
		public bool generateAccessKey;
		public string metadata;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public string subtitle;
		public string title;
	}
	[System.Serializable]
	public class AddPlayerTournamentResponse
	{
		public string accessKey;
		public string matchId;
		public string scoreType;
		public string tournamentId;
	}
	#endregion ////////////////////////////////////////////////

	#region GetPlayerTournaments

	[System.Serializable]
	public class GetPlayerTournaments
	{
		// query params
		public TournamentFilterBys filterBy;
		public int limit;
		/// <summary>
		/// GetTournaments writes enum values into the query by name, so live and all become
		/// filterBy=live&amp;period=all. The lower-case member names are the exact text the service
		/// receives.
		/// </summary>
		public Periods period;
	}
	[System.Serializable]
	public class GetPlayerTournamentListResponse
	{
		/// <summary>
		/// Reuses the developer tournament item, so its GetStartDate and GetEndDate helpers apply
		/// to these entries too.
		/// </summary>
		public GetTournamentListResponse_Tournament[] tournaments;
	}

	#endregion ////////////////////////////////////////////////

	#region GetPlayerTournamentDetails

	[System.Serializable]
	public class GetPlayerTournamentDetails
	{
		public string tournamentId;
	}
	[System.Serializable]
	public class GetPlayerTournamentDetailsResponse
	{
		public string accessKey;
		public string creatorPlayerName;
		public string creatorExternalPlayerId;
		public long dateEnd;
		public long dateStart;
		public string description;
		public bool hasAccessKey;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public string scoreType;
		public string subtitle;
		public string title;
		public string tournamentId;
		public string winType;
	}
	#endregion ////////////////////////////////////////////////

	#region UpdatePlayerTournament

	[System.Serializable]
	public class UpdatePlayerTournament
	{
		public string tournamentId;
		public UpdatePlayerTournamentRequest updatePlayerTournamentRequest;
	}
	[System.Serializable]
	public class UpdatePlayerTournamentRequest
	{
		public string description;
		public bool generateAccessKey;
		public string metadata;
		public string subtitle;
		public string title;
	}
	[System.Serializable]
	public class UpdatePlayerTournamentResponse
	{
		public string accessKey;
		public string tournamentId;
	}
	#endregion ////////////////////////////////////////////////


	#region EnterPlayerTournaments

	[System.Serializable]
	public class EnterPlayerTournament
	{
		public string tournamentId;
		public EnterPlayerTournamentRequest enterPlayerTournamentRequest;
	}
	[System.Serializable]
	public class EnterPlayerTournamentRequest
	{
		public string accessKey;
	}

	[System.Serializable]
	public class EnterPlayerTournamentResponse
	{
		public int attemptsRemaining;
		public string matchId;
		public string metadata;
		public string tournamentId;
	}
	#endregion ////////////////////////////////////////////////

	#endregion

	#region Prizes///////////////////////////////////////////////////////////////
	#region AddPrize

	[System.Serializable]
	public class AddPrizeListRequest
	{
		/// <summary>
		/// AddPrizes reads this from the Inspector and logs a console line when the array is empty.
		/// </summary>
		public AddPrizeListRequest_Prize[] prizes;
	}

	[System.Serializable]
	public class AddPrizeListRequest_Prize
	{
		public string description;
		public string imageUrl;
		public string title;
		public string prizeInfo;
	}

	[System.Serializable]
	public class AddPrizeListResponse
	{
		public AddPrizeListResponse_Prize[] addedPrizes;
		public AddPrizeListResponse_Prize[] failedPrizes;
	}

	[System.Serializable]
	public class AddPrizeListResponse_Prize
	{
		public string description;
		public string imageUrl;
		public string prizeId;
		public string title;
		public string prizeInfo;
		public string prizeInfoType;
	}

	#endregion//////////////////////////////////////////////////////////////

	#region AddRequirements


	[System.Serializable]
	public class AddRequirementListRequest
	{
		/// <summary>
		/// Typed as the base class, so serializing it keeps only the four base fields of each
		/// entry, whatever subclass that entry holds.
		/// </summary>
		public RequirementListType[] requirements;
	}
	/// <summary>
	/// Unity's serializer stores a plain class by its declared field type, not its runtime
	/// subclass. That is why ValreVoManager keeps one Inspector array per requirement subclass.
	/// </summary>
	[System.Serializable]
	public class RequirementListType
	{
		public string name;
		public string description;
		public string type;
		public string key;
	}
	/// <summary>
	/// Each subclass has its own Inspector array on ValreVoManager. AddRequirements adds the four
	/// array lengths together and logs a console line when the total is zero.
	/// </summary>
	[System.Serializable]
	public class RequirementListType_GPS : RequirementListType
	{
		public RequirementList_PermittedArea[] permittedAreas;
	}
	[System.Serializable]
	public class RequirementListType_Range : RequirementListType
	{
		/// <summary>
		/// Bounds are strings in this request, while RequirementListResponse_Requirement reads high
		/// and low back as doubles.
		/// </summary>
		public string high;
		public string low;
	}
	[System.Serializable]
	public class RequirementListType_Regex : RequirementListType
	{
		public string value;
	}
	[System.Serializable]
	public class RequirementListType_Value : RequirementListType
	{
		public string value;
	}
	[System.Serializable]
	public class RequirementListType_PermittedArea : RequirementListType
	{
		// note that 'GPS' has a different type to permitted area (the extended type)
	}

	public class AddRequirementListResponse
	{
		public RequirementListResponse_Requirement[] addedRequirements;
		public RequirementListResponse_Requirement[] failedRequirements;
	}

	#endregion //////////////////////////////////////////////////////////////

	#endregion ////////////////////////////////////////////////

	#region Tournaments

	#region AddTournament

	[System.Serializable]
	public class AddTournamentRequest
	{
		/// <summary>
		/// AddTournament treats a missing title or description, or a dateStart or dateEnd of 0, as
		/// not set up. In that case it logs to the admin console and returns.
		/// </summary>
		public long dateStart;
		public long dateEnd;
		public string description;
		public string[][] entryRequirements;
		public string[][] visibilityRequirements;
		public bool generateAccessKey;
		public string imageUrl;
		public short matchesMax;
		public short matchesPerPlayer;
		public string metadata;
		public short playerAttemptsPerMatch;
		public int playersPerMatch;
		public AddTournament_PrizeBundle[] prizeBundles;
		public string scoreType;
		public string subtitle;
		public string title;
		public string winType;
	}

	[System.Serializable]
	public class AddTournamentResponse
	{
		public string accessKey;
		public long dateStart;
		public long dateEnd;
		public string description;
		public string[][] entryRequirements;
		public string[][] visibilityRequirements;
		public string imageUrl;
		public short matchesMax;
		public short matchesPerPlayer;
		public string metadata;
		public short playerAttemptsPerMatch;
		public int playersPerMatch;
		public AddTournament_PrizeBundle[] prizeBundles;
		public string scoreType;
		public string subtitle;
		public string title;
		public string winType;
	}

	[System.Serializable]
	public class AddTournament_PrizeBundle
	{
		public string description;
		public string imageUrl;
		public string[] prizeIds;
		/// <summary>
		/// Rank bounds stored as short. On the player side, a bundle's range includes both ends.
		/// </summary>
		public short rankFrom;
		public short rankTo;
		public string title;
	}

	#endregion ////////////////////////////////////////////////

	#region AddTournamentSeries

	[System.Serializable]
	public class AddTournamentSeriesRequest
	{
		public long cadence;
		public long duration;
		public long endTime;
		public long startTime;
	}
	[System.Serializable]
	public class AddTournamentSeriesResponse
	{
		public string seriesId;
		public string[] tournamentIds;
	}
	#endregion ////////////////////////////////////////////////

	#region GetPrizeList

	[System.Serializable]
	public class GetPrizeListResponse
	{
		public GetPrizeListResponses_Prize[] prizes;
	}
	[System.Serializable]
	public class GetPrizeListResponses_Prize
	{
		public string description;
		public string imageUrl;
		public string prizeId;
		public string title;
		public string prizeInfoType;
	}
	#endregion ////////////////////////////////////////////////

	#region GetRequirementList

	/// <summary>
	/// Reuses the base requirement type, so parsing keeps only the four base fields of each
	/// requirement.
	/// </summary>
	[System.Serializable]
	public class GetRequirementListResponse
	{
		public RequirementListType[] requirements;
	}

	#endregion ////////////////////////////////////////////////

	#region RegisterPlayer

	[System.Serializable]
	public class RegisterPlayerRequest
	{
		/// <summary>
		/// The register call in ValreVoManager builds its body by hand with only encryptedPayload,
		/// the device public key encrypted with gamePublicKey, and it parses the reply as
		/// RegisterResponse.
		/// </summary>
		public string advertisingId;
		public string encryptedPayload;
		public string vendorPlayerId;
	}
	[System.Serializable]
	public class RegisterPlayerResponse
	{
		public string encryptedPlayerToken;
		public string externalPlayerId;
	}
	/// <summary>
	/// One flat shape for every requirement type. When a reply is parsed, fields that a given type
	/// does not carry stay at their defaults.
	/// </summary>
	[System.Serializable]
	public class RequirementListResponse_Requirement
	{
		public string name;
		public string description;
		public string type;
		public string key;
		public string value;
		public double high;
		public double low;
		public RequirementListType_PermittedArea[] permittedAreas;  // there seems to be a type issue for the response @ https://api.amazonpinata.com/v1/requirements to what is supplied by /prizes/addrequirements
		public string requirementId;
	}
	[System.Serializable]
	public class RequirementList_PermittedArea
	{
		/// <summary>
		/// The field initializers give each instance created with new a radius of 2500 in
		/// KILOMETERS.
		/// </summary>
		public RequirementList_GPSCoordinates gpsCoordinates;
		// default Coordinates
		public double radius = 2500;
		// radius is mandatory
		public string radiusUnits = "KILOMETERS";
	}
	[System.Serializable]
	public class RequirementList_GPSCoordinates
	{
		/// <summary>
		/// Starting coordinates come from these field initializers, and a new instance keeps them
		/// until they are set.
		/// </summary>
		public double latitude = 37.87788;
		public double longitude = -96.71209;
	}
	#endregion ////////////////////////////////////////////////

	#endregion
}
