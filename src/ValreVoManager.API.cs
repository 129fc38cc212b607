/*
 * Declares the data shapes exchanged with the tournament web service, nested in ValreVoManager so
 * its request code can parse replies with JsonUtility.FromJson and build bodies with
 * JsonUtility.ToJson. Times arrive as long millisecond counts from the 1970 UTC epoch, and the
 * helper methods turn them into DateTime through LongToDate. The register and auth replies yield
 * the session id that later calls send as a header. Tournament and match replies drive the
 * browser, details screen, leaderboard and recent-tournament popup, and claim replies carry the
 * prize link that gets opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class ValreVoManager : MonoBehaviour
{
	#region Common ///////////////////////////////////////////////////////////////////////////////////////

	#region GetCommonResponse_PrizeBundle

	/// <summary>
	/// Base type that IsRealWorldPrize and GetFeaturedPrizeInfo accept.
	/// GetTournamentListResponse_PrizeBundle and GetMatchDetailsResponse_PrizeBundle derive from
	/// it, so both can be passed there. GetMatchListResponse_PrizeBundle has the same fields but
	/// does not derive, so it cannot be passed.
	/// </summary>
	[System.Serializable]
	public class GetCommonResponse_PrizeBundle
	{
		public string description;
		public string imageUrl;
		public string[] prizeIds;
		/// <summary>
		/// rankFrom and rankTo bound an inclusive range: ShowRecentTournament picks a bundle when
		/// rankFrom &lt;= rank &lt;= rankTo. With 1 and 3, a player ranked 3 matches and one ranked
		/// 4 does not.
		/// </summary>
		public int rankFrom;
		public int rankTo;
		public string title;
	}

	#endregion ////////////////////////////////////////////////

	#endregion ////////////////////////////////////////////////

	#region Developer Account ////////////////////////////////////////////
	#region GetTournaments

	[System.Serializable]
	public class GetDeveloperTournamentListResponse
	{
		public GetTournamentListResponse_Tournament[] tournaments;
	}
	[System.Serializable]
	public class GetTournamentListResponse_Tournament
	{
		public bool canEnter;
		/// <summary>
		/// Milliseconds since 1970 UTC. Update compares GetEndDate with DateTime.UtcNow about once
		/// a second and reloads the list as soon as any listed tournament has ended.
		/// </summary>
		public long dateEnd;
		public long dateStart;
		public string imageUrl;
		public int matchesPerPlayer;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetTournamentListResponse_PrizeBundle[] prizeBundles;
		public string title;
		public string subtitle;
		/// <summary>
		/// TournamentSelected copies this id into currentMatch and clears its match id. The next
		/// enter then goes to /tournaments/{id}/enter unless a recently played match from the same
		/// tournament supplies a match id.
		/// </summary>
		public string tournamentId;

		#region Helper methods ////////////////////////////////////////////////

		public DateTime GetStartDate()
		{
			return ValreVoManager.LongToDate(dateStart);
		}
		public DateTime GetEndDate()
		{
			return ValreVoManager.LongToDate(dateEnd);
		}
		#endregion ////////////////////////////////////////////////
	}

	[System.Serializable]
	public class GetTournamentListResponse_PrizeBundle : GetCommonResponse_PrizeBundle
	{
	}

	#endregion ////////////////////////////////////////////////

	#region GetPrizeDetails

	[System.Serializable]
	public class GetPrizeDetailsResponse
	{
		public long dateCreated;
		public long dateExpired;
		public string description;
		public string imageUrl;
		public string prizeId;
		public string prizeInfoType;
		public string title;
	}
	#endregion ////////////////////////////////////////////////

	#region GetTournamentDetails

	[System.Serializable]
	public class GetTournamentDetails
	{
		public string sessionId;
		public string apiKey;
		public string tournamentId;
		public string playerAttributes;
	}
	[System.Serializable]
	public class GetDeveloperTournamentDetailsResponse
	{
		public bool canEnter;
		public long dateEnd;
		public long dateStart;
		public string description;
		public bool hasAccessKey;
		public string imageUrl;
		// schema as per GetTournaments
		public int matchesPerPlayer;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetTournamentListResponse_PrizeBundle[] prizeBundles;
		// schema as per GetTournaments
		public string scoreType;
		public string subtitle;
		public string title;
		public string tournamentId;
		public string winType;
	}
	#endregion ////////////////////////////////////////////////

	#region prizes / GetPrizeDetails

	[System.Serializable]
	public class GetPrizeDetails
	{
		public string sessionId;
		public string apiKey;
		public string prizeId;
	}
	#endregion ////////////////////////////////////////////////

	#region EnterTournaments

	[System.Serializable]
	public class EnterTournamentRequest
	{
		public string accessKey;
		public Dictionary<string, string> playerAttributes;
	}

	/// <summary>
	/// PlayTournamentMatch stores matchId in currentMatch so that the later score and leaderboard
	/// calls address that match, and it passes metadata on to StartGameplay.
	/// </summary>
	[System.Serializable]
	public class EnterTournamentResponse
	{
		public int attemptsRemaining;
		public string matchId;
		public string metadata;
		public string tournamentId;
	}
	#endregion ////////////////////////////////////////////////

	#region GetMatchList

	[System.Serializable]
	public class GetMatchListResponse
	{
		public GetMatchListResponse_Match[] matches;
		// for developer acct
		public GetMatchListResponse_PlayerGeneratedMatch[] playerMatches;
	}
	[System.Serializable]
	public class GetMatchListResponse_Match
	{
		public int attemptsRemaining;
		public bool canEnter;
		public long dateEnd;
		public long dateStart;
		public string imageUrl;
		public string matchId;
		public int matchesPerPlayer;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetMatchListResponse_PrizeBundle[] prizeBundles;
		public string subtitle;
		public string title;
		public string tournamentId;
	}
	// for devs
	[System.Serializable]
	public class GetMatchListResponse_PlayerGeneratedMatch
	{
		public int attemptsRemaining;
		public string creatorPlayerName;
		public long dateEnd;
		public long dateStart;
		public string imageUrl;
		public string matchId;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public string subtitle;
		public string title;
		public string tournamentId;
	}
	[System.Serializable]
	public class GetMatchListResponse_PrizeBundle
	{
		public string description;
		public string imageUrl;
		public string[] prizeIds;
		public int rankFrom;
		public int rankTo;
		public string title;
	}

	#endregion ////////////////////////////////////////////////

	#region GetMatches

	/// <summary>
	/// Parsed from /matches/{id} in two places. CheckMatchForHighestScore takes score as the best
	/// score so far. CheckForRecentTournaments uses tournamentDetails to spot ended tournaments and
	/// awardedPrizes to decide whether to show the prize popup.
	/// </summary>
	[System.Serializable]
	public class GetMatchDetailsResponse
	{
		public int attemptsRemaining;
		/// <summary>
		/// Only the first entry is read, and its upper-cased status picks the path. UNCLAIMED or
		/// CLAIMED shows the popup at most once per 120 seconds of Time.time, FULFILLED drops the
		/// match from the recent list, and any other value throws.
		/// </summary>
		public GetMatchDetailsResponse_AwardedPrize[] awardedPrizes;
		public bool canEnter;
		public int lastScore;
		public long lastScoreDate;
		public string matchId;
		/// <summary>
		/// GameHasFinished raises highestScore only for a larger score, and SubmitGameScore sends
		/// highestScore. A run of 90 after a stored 120 therefore sends 120.
		/// </summary>
		public int score;
		public long scoreDate;
		public GetMatchDetailsResponse_TournamentDetails tournamentDetails;
	}
	[System.Serializable]
	public class GetMatchDetailsResponse_AwardedPrize
	{
		public string awardedPrizeId;
		public string status;
		public string prizeTitle;
	}
	[System.Serializable]
	public class GetMatchDetailsResponse_PrizeBundle : GetCommonResponse_PrizeBundle
	{
	}
	[System.Serializable]
	public class GetMatchDetailsResponse_TournamentDetails
	{
		public string accessKey;
		public string creatorPlayerName;
		public string creatorExternalPlayerId;
		public long dateEnd;
		public long dateStart;
		public string description;
		public string imageUrl;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetMatchDetailsResponse_PrizeBundle[] prizeBundles;
		public string title;
		public string subtitle;
		public string tournamentId;
		#region Helper methods ////////////////////////////////////////////////

		public DateTime GetStartDate()
		{
			return ValreVoManager.LongToDate(dateStart);
		}
		public DateTime GetEndDate()
		{
			return ValreVoManager.LongToDate(dateEnd);
		}
		#endregion ////////////////////////////////////////////////
	}

	#endregion ////////////////////////////////////////////////
	#region EnterMatch

	[System.Serializable]
	public class EnterMatch
	{
	}

	[System.Serializable]
	public class EnterMatchRequest
	{
		// optional
		public Dictionary<string, string> playerAttributes;
	}

	/// <summary>
	/// Reply to /matches/{id}/enter, used when currentMatch already holds a valid match. A matchId
	/// that differs from currentMatch only logs an error, and play still starts with metadata.
	/// </summary>
	[System.Serializable]
	public class EnterMatchResponse
	{
		public int attemptsRemaining;
		public string matchId;
		public string metadata;
		public string tournamentId;
	}
	#endregion ////////////////////////////////////////////////

	#region SubmitScore

	/// <summary>
	/// SubmitGameScore fills this from highestScore and PUTs it to /matches/{id}/score. On success
	/// the match joins the recently played list and the leaderboard opens. On a code of 400 or
	/// more, an error popup closes the screen.
	/// </summary>
	[System.Serializable]
	public class SubmitScoreRequest
	{
		public int score;
	}

	#endregion ////////////////////////////////////////////////

	#region AddAttempts

	[System.Serializable]
	public class AddAttempts
	{
		public string matchId;
		public AddAttemptsRequest addAttemptsRequest;
	}

	[System.Serializable]
	public class AddAttemptsRequest
	{
		public int addAttempts;
	}


	[System.Serializable]
	public class AddAttemptsResponse
	{
		public int addAttemptsRemaining;
	}
	#endregion ////////////////////////////////////////////////

	#region GetLeaderboard

	[System.Serializable]
	public class GetMatchLeaderboardResponse
	{
		public GetMatchLeaderboardResponse_LeaderboardItem currentPlayer;
		/// <summary>
		/// May be null, and PopulateLeaderboard then shows only currentPlayer. Both ViewLeaderboard
		/// and ShowRecentTournament throw when currentPlayer is missing, so that field must be
		/// present.
		/// </summary>
		public GetMatchLeaderboardResponse_LeaderboardItem[] leaderboard;
		public GetMatchLeaderboardResponse_LeaderboardItem[] neighbors;
		public string next;
	}

	[System.Serializable]
	public class GetMatchLeaderboardResponse_LeaderboardItem
	{
		public string externalPlayerId;
		public bool isCurrentPlayer;
		public string playerName;
		public int rank;
		public int score;
	}

	#endregion ////////////////////////////////////////////////

	#region ClaimPrizes

	[System.Serializable]
	public class ClaimPrizes
	{
		public ClaimPrizeListRequest claimPrizeListRequest;
	}

	[System.Serializable]
	public class ClaimPrizeListRequest
	{
		public string[] awardedPrizeIds;
	}


	/// <summary>
	/// A non-empty failedAwardedPrizeIds only logs errors and nothing opens. Otherwise prizes[0] is
	/// used and any extra entries just log a warning. An empty prizes list logs an error and
	/// returns.
	/// </summary>
	[System.Serializable]
	public class ClaimPrizeListResponse
	{
		public string externalPlayerId;
		public string[] failedAwardedPrizeIds;
		public ClaimPrizeListResponse_ClaimedPrize[] prizes;
	}

	[System.Serializable]
	public class ClaimPrizeListResponse_ClaimedPrize
	{
		public string matchId;
		public string encryptedPrizeInfo;  // prototype one, only works in debug
		/// <summary>
		/// Preferred over encryptedPrizeInfo. It is decrypted with the device private key with the
		/// OAEP flag set, while encryptedPrizeInfo is decrypted with the flag cleared. Plain
		/// prizeInfo is the last fallback, and having none throws.
		/// </summary>
		public string encryptedPrizeInfoV2;  // v2 works with release
		public string prizeInfo;
		public string prizeInfotype;
		public string status;
	}

	#endregion ////////////////////////////////////////////////


	#region FulfillPrizes

	[System.Serializable]
	public class FulfillPrizes
	{
		public FulfillPrizeListRequest fulfillPrizeListRequest;
	}

	[System.Serializable]
	public class FulfillPrizeListRequest
	{
		public string[] awardedPrizeIds;
	}


	[System.Serializable]
	public class FulfillPrizeListResponse
	{
		public string externalPlayerId;
		public string[] failedAwardedPrizeIds;
		public FulfillPrizeListResponse_FulfilledPrize[] prizes;
	}

	[System.Serializable]
	public class FulfillPrizeListResponse_FulfilledPrize
	{
		public string matchId; // should not be nullable
		public string encryptedPrizeInfo;
		public string encryptedPrizeInfoV2;  // v2 works with release
		public string prizeInfoType;  // should not be nullable
		public string status;  // should not be nullable
	}
	#endregion ////////////////////////////////////////////////
	#region UpdatePlayer

	[System.Serializable]
	public class UpdatePlayer
	{
		public UpdatePlayerRequest updatePlayerRequest;
	}
	[System.Serializable]
	public class UpdatePlayerRequest
	{
		public string devicePushNotificationToken;
		public string playerName;
	}
	#endregion ////////////////////////////////////////////////

	#endregion

	#region Web Requests ////////////////////////////////////////////////////
	/// <summary>
	/// Reply to /players/register. A code of 400 or more, or an empty encryptedPlayerToken, shows
	/// message as an error and clears the welcome flag so that the welcome screen returns.
	/// </summary>
	[Serializable]
	public class RegisterResponse
	{
		/// <summary>
		/// Decrypted with the device private key, re-encrypted with gamePublicKey, and stored in
		/// PlayerPrefs as the payload for every later /players/auth call.
		/// </summary>
		public string encryptedPlayerToken;
		public string externalPlayerId;
		public string message;
	}

	/// <summary>
	/// AuthenticateDevice serializes this with JsonUtility.ToJson, always with build type release
	/// and OS type Android, and with the player name saved from the welcome screen.
	/// </summary>
	[Serializable]
	public class AuthPlayerRequest
	{
		public string encryptedPayload;	// Encrypted with GamePublicKey
		public string playerName;
		public string deviceOSType;
		public string appBuildType;	// "debug or "release"
	}

	[Serializable]
	public class AuthPlayerResponse
	{
		public string sessionApiKey;
		/// <summary>
		/// Stored as currentSessionId and sent as the session-id header on later calls that ask for
		/// it. An empty value counts as a failed auth, and a 400 code or a missing stored token
		/// also clears the welcome flag. On success, the tournament list and the recent-tournament
		/// checks start.
		/// </summary>
		public string sessionId;
		public long sessionExpirationDate;
		public string message;
	}

	#endregion ////////////////////////////////////////////////////////////
}
