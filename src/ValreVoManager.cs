using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using JetBrains.Annotations;
using TMPro;



// Currently Hierarchy + Gameplay is:
// Tournament Browser
// Leaderboard
// Gameplay


public partial class ValreVoManager : MonoBehaviour
{
	// For caching Player's session in PlayerPrefs
	private const string playerPrefsWelcomeAccepted = "DuelsWelcomeAccepted"; // record if the Welcome screen is presented
	private const string playerPrefsKey_publicKey = "EncryptedPublicKey";
	private const string playerPrefsKey_matchesRecentlyPlayed = "MatchesAndTournamentsRecentlyPlayed";
	private const string playerPrefsKey_privateKey = "EncryptedPrivateKey";
	private const string playerPrefsKey_encryptedDeviceAppToken = "DeviceAppTokenKey";
	private const string playerPrefsKey_playerName = "DuelsPlayerName";

	private static MatchInfo currentMatch = new MatchInfo(null, null);

	public static StartStates startState = StartStates.RegOrAuth;
	private static string currentSessionId;

	[SerializeField, Header("Hierarchy + Common")]
	private GameObject busyPopup;

	[SerializeField, Header("Connecting")]
	private GameObject welcomeScreen;
	[SerializeField]
	private Text registerPlayerNameLabel;

	[SerializeField, Header("Tournament Browser")]
	private GameObject browseTournamentsScreen;
	[SerializeField]
	private GameObject noTournamentsMessage;
	[SerializeField]
	private Transform tournamentListParent;
	[SerializeField]
	private GameObject tournamentListItemPrefab;

	[SerializeField, Header("Recent Tournaments")]
	private RecentTournamentPopup recentTournamentPopup;

	[SerializeField, Header("Tournament Details")]
	private TournamentDetails tournamentDetails;

	[SerializeField, Header("Leaderboard")]
	private GameObject leaderboardScreen;
	[SerializeField]
	private int leaderboardItemsToShow = 25;
	[SerializeField]
	private Text leaderboardEventTitleLabel;
	[SerializeField]
	private TMP_Text leaderboardEventTitleTextMesh;
	[SerializeField]
	private Transform leaderboardListParent;
	[SerializeField]
	private GameObject leaderboardListItemPrefab;
	[SerializeField]
	private Transform yourScoreListItemParent;

	[SerializeField, Header("Gameplay")]
	private GameObject placeholderGameScreen;
	[SerializeField]
	private Text placeholderScoreLabel;


	[Header("Featured Event Specific")]
	public GameObject[] enableWhenFeaturedEvent;
	public GameObject[] enableWhenNotFeaturedEvent;
	public GameObject featuredPrizePrefab;
	[Serializable]
	public class FeaturedPrizeInfo
	{
		public string titleSubstringToMatch;
		public string titleSubstringToNotMatch;
		public string storePageUrl;
	}
	public FeaturedPrizeInfo[] featuredPrizesInfo;


	private readonly string[] realWorldTournamentSubstrings = new string[]
	{
		"real",
		"voucher",
		"featured",
		"special",
		"amazon",
	};

	private readonly string[] realWorldPrizeSubstrings = new string[]
	{
		"popsocket",
		"echo",
		"fire",
		"real",
		"amazon",
		"voucher",
	};

	[Serializable]
	public class MatchInfo
	{
		public string tournamentId;
		public string matchId;

		public MatchInfo()
		{
			tournamentId = matchId = null;
		}

		public MatchInfo(string _tournamentId, string _matchId)
		{
			tournamentId = _tournamentId;
			matchId = _matchId;
		}

		public bool IsValid()
		{
			return !string.IsNullOrEmpty(tournamentId) && !string.IsNullOrEmpty(matchId);
		}

		public static bool operator ==(MatchInfo a, MatchInfo b)
		{
			return a.matchId == b.matchId;
		}

		public static bool operator !=(MatchInfo a, MatchInfo b)
		{
			return a.matchId != b.matchId;
		}

		public override bool Equals(object obj)
		{
			var b = (MatchInfo)obj;
			return this == b;
		}

		public override int GetHashCode()
		{
			return 0;
		}
	}

	[Serializable]
	public class MatchInfoArray
	{
		public MatchInfo[] matches;
	}

	public static GetTournamentListResponse_Tournament lastTournamentEntered { get; private set; }
	private static List<MatchInfo> matchesRecentlyPlayed = new List<MatchInfo>();
	private static Dictionary<string, string> playerAttributes = new Dictionary<string, string>();
	private GetTournamentListResponse_Tournament[] tournaments;
	private static int highestScore;

	private static Dictionary<string, float> awardedPrizeClaimTimes = new Dictionary<string, float>();


	private float tournamentEndCheckTime;

	private static bool debugLogging = false;
	private static bool isDebugPlayer = false;

	private static int activeWebRequests;

	private static readonly DateTime first1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);


	private static void DebugLog(object message)
	{
		if (debugLogging)
		{
			Debug.Log("[ValreVo] " + message);
		}
	}

	private static void GeneratePublicAndPrivateKey()
	{
		ValreVoEncryption.KeyPair keyPair = ValreVoEncryption.KeyPair.Generate(true);
		PlayerPrefs.SetString(playerPrefsKey_publicKey, keyPair.Public);
		PlayerPrefs.SetString(playerPrefsKey_privateKey, keyPair.Private);
		DebugLog("Generated + stored public key: " + keyPair.Public + "\nGenerated + stored private key.");
	}

	private static string publicKey
	{
		get
		{
			if (!PlayerPrefs.HasKey(playerPrefsKey_publicKey))
			{
				GeneratePublicAndPrivateKey();
			}
			string key = PlayerPrefs.GetString(playerPrefsKey_publicKey);
			DebugLog("Public key (encrypted) is: " + key);
			return key;
		}
	}

	private static string privateKey
	{
		get
		{
			if (!PlayerPrefs.HasKey(playerPrefsKey_privateKey))
			{
				GeneratePublicAndPrivateKey();
			}
			string key = PlayerPrefs.GetString(playerPrefsKey_privateKey);
			DebugLog("Private key (encrypted) loaded.");
			return key;
		}
	}

	// Called at end of successful Register request, storing as encrypted public key with it own public key
	// 'encryptedDeviceAppToken' is encrypted using the game public key (which the game client knows, then
	// decrypted using the game's private key (which is hard coded on the server)
	private static string encryptedDeviceAppToken
	{
		get
		{
			return PlayerPrefs.GetString(playerPrefsKey_encryptedDeviceAppToken);
		}
		set
		{
			PlayerPrefs.SetString(playerPrefsKey_encryptedDeviceAppToken, value);
		}
	}

	private static bool welcomeAccepted
	{
		get
		{
			return PlayerPrefs.GetInt(playerPrefsWelcomeAccepted, 0) != 0;
		}
		set
		{
			PlayerPrefs.SetInt(playerPrefsWelcomeAccepted, value ? 1 : 0);
		}
	}

	private void OnEnable()
	{
		LoadMatchesRecentlyPlayed();

		ResetUI();

		if (startState == StartStates.SubmitScore)
		{
			SubmitGameScore();
			startState = StartStates.RegOrAuth;
		}

		OnEnabled_GameSpecific();
	}

	private void Update()
	{
		if (tournaments != null && Time.time > tournamentEndCheckTime)
		{
			if (browseTournamentsScreen.activeInHierarchy || tournamentDetails.gameObject.activeInHierarchy)
			{
				if (!recentTournamentPopup.gameObject.activeInHierarchy)
				{
					for (int i = 0; i < tournaments.Length; i++)
					{
						if ((tournaments[i].GetEndDate() - DateTime.UtcNow).TotalSeconds < 0)
						{
							ResetUI(false);
							GetTournaments(TournamentFilterBys.live);
							CheckForRecentTournaments();
						}
					}
					tournamentEndCheckTime = Time.time + 1.0f;
				}
			}
		}
	}

	private void ResetUI(bool _performStartState = true)
	{
		busyPopup.SetActive(false);
		activeWebRequests = 0;

		welcomeScreen.SetActive(false);
		browseTournamentsScreen.SetActive(false);
		recentTournamentPopup.gameObject.SetActive(false);
		tournamentDetails.gameObject.SetActive(false);

		leaderboardScreen.gameObject.SetActive(false);

		placeholderGameScreen.SetActive(false);

		tournamentEndCheckTime = 0f;

		if (_performStartState && startState == StartStates.RegOrAuth)
		{
			if (adminHierarchy != null)
			{
				Destroy(adminHierarchy);
				adminHierarchy = null;
			}

			RegisterOrActivate();
		}
	}

	public static long DateToLong(DateTime _dateTime)
	{
		return (long)_dateTime.Subtract(first1970).TotalMilliseconds;
	}

	public static DateTime LongToDate(long _long)
	{
		return first1970.Add(TimeSpan.FromMilliseconds(_long));
	}

	public static string FormatTimeLeft(DateTime _endDate)
	{
		TimeSpan timeUntilEnd = _endDate - DateTime.UtcNow;
		return string.Format("{0}d / {1:00}:{2:00}:{3:00}", timeUntilEnd.Days, timeUntilEnd.Hours, timeUntilEnd.Minutes, timeUntilEnd.Seconds);
	}

	public static void SetAnimatedButtonState(Button _button, bool _interactable)
	{
		_button.interactable = _interactable;
		Animator anim = _button.GetComponent<Animator>();
		if (anim != null)
		{
			anim.SetBool("Inactive", !_interactable);
		}
	}

	private enum WebRequestTypes
	{
		GET,
		POST,
		PUT
	}

	private IEnumerator WebRequest(WebRequestTypes _requestType, string _url, string _parameters, string _apiKey, bool _includeSessionId, Action<long, string> _successCallback, Action<long, string> _failureCallback)
	{
		activeWebRequests++;
		if (!busyPopup.activeSelf)
		{
			busyPopup.SetActive(true);
		}


		UnityWebRequest webRequest = null;
		try
		{
			switch (_requestType)
			{
				case WebRequestTypes.GET:
					webRequest = UnityWebRequest.Get(_url);
					break;

				case WebRequestTypes.POST:
					webRequest = UnityWebRequest.Post(_url, new Dictionary<string, string>());
					break;

				case WebRequestTypes.PUT:
					webRequest = UnityWebRequest.Put(_url, _parameters);
					break;

				default:
					throw new UnityException("Unhandled Web Request type: " + _requestType);
			}
			webRequest.chunkedTransfer = false;
			if (_parameters != null)
			{
				UploadHandler uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(_parameters));
				webRequest.uploadHandler = uploadHandler;
			}
			if (_includeSessionId)
			{
				webRequest.SetRequestHeader("session-id", currentSessionId);
			}
			webRequest.SetRequestHeader("x-api-key", _apiKey);
			webRequest.SetRequestHeader("content-type", "application/json");
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			if (_failureCallback != null)
			{
				_failureCallback(webRequest.responseCode, ex.Message);
			}
		}

		if (webRequest == null)
		{
			throw new UnityException("Could not send request '" + _url + "' / '" + _parameters + "'");
		}

		string debugStr = "Sending web request, url = '" + webRequest.url + "'\nmethod = '" + webRequest.method + "'";
		debugStr += "\nHeader 'session-id' = '" + (string.IsNullOrEmpty(webRequest.GetRequestHeader("session-id")) ? string.Empty : "<hidden>") + "'";
		debugStr += "\nHeader 'x-api-key' = '" + (string.IsNullOrEmpty(webRequest.GetRequestHeader("x-api-key")) ? string.Empty : "<hidden>") + "'";
		debugStr += "\nHeader 'content-type' = '" + webRequest.GetRequestHeader("content-type") + "'";
		if (_parameters != null)
		{
			debugStr += "\nParams = '" + _parameters + "'";
		}
		DebugLog(debugStr);

		yield return webRequest.SendWebRequest();

		DebugLog("webRequest complete, response code = " + webRequest.responseCode);

		activeWebRequests--;
		if (activeWebRequests <= 0)
		{
			activeWebRequests = 0;
			busyPopup.SetActive(false);
		}
		try
		{
			if (webRequest.isNetworkError)
			{
				Debug.LogError(webRequest.error);
				ShowError("NETWORK ERROR", "Unable to reach network");
			}
			else
			{
				string downloadString = Encoding.UTF8.GetString(webRequest.downloadHandler.data);

				if (webRequest.responseCode >= 400 && _failureCallback != null)
				{
					_failureCallback(webRequest.responseCode, downloadString);
				}
				else
				{
					_successCallback(webRequest.responseCode, downloadString);
				}
			}
		}
		finally
		{
			webRequest.Dispose();
			webRequest = null;
		}
	}

	private void ValreVoGetRequest(string _url, string _apiKey, Action<long, string> _successCallback, Action<long, string> _failureCallback)
	{
		StartCoroutine(WebRequest(WebRequestTypes.GET, _url, null, _apiKey, true, _successCallback, _failureCallback));
	}

	private void ValreVoPostRequest(string _url, string _parameters, string _apiKey, bool _includeSessionId, Action<long, string> _successCallback, Action<long, string> _failureCallback)
	{
		StartCoroutine(WebRequest(WebRequestTypes.POST, _url, _parameters, _apiKey, _includeSessionId, _successCallback, _failureCallback));
	}

	private void ValreVoPutRequest(string _url, string _parameters, string _apiKey, Action<long, string> _successCallback, Action<long, string> _failureCallback)
	{
		StartCoroutine(WebRequest(WebRequestTypes.PUT, _url, _parameters, _apiKey, true, _successCallback, _failureCallback));
	}

	private Dictionary<string, Texture> cachedImages = new Dictionary<string, Texture>();

	public void GetImageFromURL([NotNull]RawImage _rawImage, [NotNull]string _url)
	{
		if (cachedImages.ContainsKey(_url))
		{
			_rawImage.texture = cachedImages[_url];
		}
		else
		{
			StartCoroutine(DownloadAndSetSprite(_rawImage, _url));
		}
	}

	private IEnumerator DownloadAndSetSprite([NotNull]RawImage _rawImage, [NotNull]string _url)
	{
		using (WWW www = new WWW(_url))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error) && !cachedImages.ContainsKey(_url))
			{
				cachedImages.Add(_url, www.texture);
			}
			_rawImage.texture = cachedImages.ContainsKey(_url) ? cachedImages[_url] : www.texture;
		}
	}

	[SerializeField]
	private int adminConsoleTextLines = 32;
	[SerializeField, Header("Admin - Close Tournament")]
	private string tournamentIdToClose = string.Empty;
	private List<string> consoleLines = new List<string>();
	private StringBuilder consoleSb = new StringBuilder();

	public string featuredTournamentImageName = "ValreVoEventImage_Default";
	public string featuredCharacterOverride = "character_ppchallenge";
	public void GetImageByName([NotNull]RawImage _rawImage, string _name)
	{
		DebugLog("Getting sprite by name '" + _name + "' (cachedImages current contains '" + cachedImages.Keys.Count + "' keys)...");
		if (!cachedImages.ContainsKey(_name))
		{
			Sprite sprite = Resources.Load<Sprite>("ValreVoSprites/" + _name);
			if (sprite == null)
			{
				Debug.LogError("Could not load sprite named '" + _name + "' from Resources");
				return;
			}
			DebugLog("...got sprite, texture '" + sprite.texture + "', setting texture on rawImage '" + _rawImage.gameObject.name + "'");
			cachedImages.Add(_name, sprite.texture);
		}
		else
		{
			var thisTexture = cachedImages[_name];
			DebugLog("cachedImages contains '" + _name + "', using texture '" + thisTexture.name + "' with dimensions '" + thisTexture.width + "x" + thisTexture.height + "'");
		}
		_rawImage.texture = cachedImages[_name];
	}

	#region Register / Authenticate ///////////////////////////////////////////////////////////////////////////////////////

	private void RegisterOrActivate()
	{
		int remoteEventsVersion;
		if (!IsEventsVersionSupported(out remoteEventsVersion))
		{
			DebugLog("Need app update! Events version = '" + remoteSettingsVersionSupported + "', Remote Settings version = '" + remoteEventsVersion + "'");
			ShowUpdateRequiredMessage();
			return;
		}

		if (!welcomeAccepted)
		{
			DebugLog("First time, showing welcome screen.");
			welcomeScreen.SetActive(true);
		}
		else
		{
			DebugLog("Already registered, authenticating...");
			AuthenticateDevice();
		}
	}

	// [registerPlayerNameLabel], filled out in welcome screen
	public void WelcomeScreenAccepted()
	{
		PlayerPrefs.SetString(playerPrefsKey_playerName, registerPlayerNameLabel.text);

		RegisterDevice();
	}

	// /players/register -> Encrypt our 'publicKey' with the Game's 'gamePublicKey', submit this encrypted key to register
	// and get an 'encryptedPlayerToken'. Next, decrypt this with our 'privateKey', encrypt it with
	// the 'gamePublicKey' again, and then call /players/auth for this new 'encryptedDeviceAppToken'.
	private void RegisterDevice()
	{
		string encryptedPublicKey = ValreVoEncryption.Crypto.Encrypt(gamePublicKey, publicKey, gameUses4096BitEncryption);
		DebugLog("Player not yet registered with this device, registering now using encrypted public key: " + encryptedPublicKey);
		string url = baseUrl + "/players/register";
		RegisterResponse response = null;
		string parameters = "{" +
			"\"encryptedPayload\":\"" + encryptedPublicKey + "\"" +
			"}";
		DebugLog("PERFORMING REGISTER POST...");
		ValreVoPostRequest(url, parameters, gamePublicApiKey, _includeSessionId: false,
			(responseCode, text) =>
			{
				DebugLog("...Register received json response: " + text);
				response = JsonUtility.FromJson<RegisterResponse>(text);
				if (responseCode >= 400 || string.IsNullOrEmpty(response.encryptedPlayerToken))
				{
					ShowError("NETWORK ERROR", response.message);
					welcomeAccepted = false;
				}
				else
				{
					DebugLog("Decrypt encrypted player token '" + response.encryptedPlayerToken + "' with private key.");
					string deviceAppToken = ValreVoEncryption.Crypto.Decrypt(privateKey, response.encryptedPlayerToken, gameUses4096BitEncryption);
					DebugLog("deviceAppToken decrypted, Encrypting this token with gamePublicKey");
					string encryptedToken = ValreVoEncryption.Crypto.Encrypt(gamePublicKey, deviceAppToken, gameUses4096BitEncryption);
					DebugLog("Saving encryptedDeviceAppToken for future use.");
					encryptedDeviceAppToken = encryptedToken;
					welcomeAccepted = true;
					AuthenticateDevice();
				}
			}, null);
	}

	// /players/auth -> Submit the stored 'encryptedDeviceAppToken' and the player name to get a session id.
	private void AuthenticateDevice()
	{
		welcomeScreen.SetActive(false);

		AuthPlayerRequest request = new AuthPlayerRequest()
		{
			appBuildType = "release",
			deviceOSType = "Android",
			encryptedPayload = encryptedDeviceAppToken,
			playerName = PlayerPrefs.GetString(playerPrefsKey_playerName),
		};

		string url = baseUrl + "/players/auth";
		AuthPlayerResponse response = null;
		string parameters = JsonUtility.ToJson(request);
		ValreVoPostRequest(url, parameters, gamePublicApiKey, false,
			(responseCode, text) =>
			{
				response = JsonUtility.FromJson<AuthPlayerResponse>(text);
				currentSessionId = response.sessionId;
				if (string.IsNullOrEmpty(currentSessionId))
				{
					DebugLog("Authentication error! responseCode = '" + responseCode + "', returned text = '" + text + "'");
					ShowError("NETWORK ERROR", response.message);
					if (responseCode == 400 || string.IsNullOrEmpty(encryptedDeviceAppToken))
					{
						welcomeAccepted = false;
					}
				}
				else
				{
					DebugLog("Authentication complete, valid session received.");
					GetTournaments();  // Only check for Tournaments once we're registered + success with session ID
					CheckForRecentTournaments();
				}
			}, null);
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////


	private string RefreshPlayerAttributes()
	{
		playerAttributes.Clear();

		// for GET tournaments and POST tournament/{id}/enter

		playerAttributes.Add("region", RegionDetect.GetRegion().ToString());
		playerAttributes.Add("skill", GetPlayerSkill().ToString().ToLower());
		if (isDebugPlayer)
		{
			playerAttributes.Add("debug", "1");
		}

		string json = "{";
		json += "\"region\":\"" + playerAttributes["region"] + "\"";
		json += ",\"skill\":\"" + playerAttributes["skill"] + "\"";
		if (isDebugPlayer)
		{
			json += ",\"debug\":\"" + playerAttributes["debug"] + "\"";
		}
		json += "}";

		return json;
	}

	#region Tournament ///////////////////////////////////////////////////////////////////////////////////////


	// /tournaments
	private void GetTournaments(TournamentFilterBys _filter = TournamentFilterBys.live, Periods _period = Periods.all)
	{
		string attributes = RefreshPlayerAttributes();

		noTournamentsMessage.SetActive(false);

		browseTournamentsScreen.SetActive(true);
		tournamentListParent.gameObject.SetActive(true);

		// clear off old version of list of tournaments
		for (int i = 0; i < tournamentListParent.childCount; i++)
		{
			GameObject childGO = tournamentListParent.GetChild(i).gameObject;
			if (childGO.name.Contains("(Clone)"))
			{
				Destroy(childGO);
			}
		}

		string url = baseUrl + "/tournaments?filterBy=" + _filter + "&period=" + _period + "&playerAttributes=" + attributes;
		ValreVoGetRequest(url, gamePublicApiKey,
			(responseCode, text) =>
			{
				GetDeveloperTournamentListResponse response = JsonUtility.FromJson<GetDeveloperTournamentListResponse>(text);

				if (responseCode == 204 || string.IsNullOrEmpty(text))
				{
					DebugLog("Could not find any tournaments. Response code = '" + responseCode + "', text response = '" + text + "'");
					tournaments = null;
					noTournamentsMessage.SetActive(true);
					tournamentListParent.gameObject.SetActive(false);
				}
				else
				{
					tournaments = response.tournaments;
					if (tournaments == null)
					{
						Debug.LogError("Valid '/tournaments' response but tournaments array is empty. Response code = '" + responseCode + "', text response = '" + text + "'");
						noTournamentsMessage.SetActive(true);
						tournamentListParent.gameObject.SetActive(false);
					}
					else
					{
						DebugLog("Got " + tournaments.Length + " tournaments, populating list.\nText response = " + text);

						for (int i = 0; i < tournamentListParent.childCount; i++)
						{
							GameObject childGO = tournamentListParent.GetChild(i).gameObject;
							if (childGO.name.Contains("(Clone)"))
							{
								Destroy(childGO);
							}
						}

						for (int i = 0; i < tournaments.Length; i++)
						{
							GetTournamentListResponse_Tournament thisTournament = tournaments[i];
							GameObject listItemGO = Instantiate<GameObject>(tournamentListItemPrefab, tournamentListParent);

							// Pin Featured Tournaments to top
							listItemGO.transform.SetSiblingIndex(IsFeaturedTournament(thisTournament.title) ? 0 : tournamentListParent.childCount - 1);

							TournamentListItem item = listItemGO.GetComponent<TournamentListItem>();
							item.Init(this, thisTournament);
						}
					}
				}
			}, null);
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////

	public bool IsFeaturedTournament(string _tournamentTitle)
	{
		string lowerTitle = _tournamentTitle.ToLower();

		for (int i = 0; i < realWorldTournamentSubstrings.Length; i++)
		{
			if (lowerTitle.Contains(realWorldTournamentSubstrings[i]))
			{
				return true;
			}
		}

		return false;
	}

	public bool IsRealWorldPrize(GetCommonResponse_PrizeBundle _prizeBundle)
	{
		string lowerTitle = _prizeBundle.title.ToLower();
		if (_prizeBundle.description == null)
		{
			_prizeBundle.description = string.Empty;
		}
		string lowerDescription = _prizeBundle.description.ToLower();

		for (int i = 0; i < realWorldPrizeSubstrings.Length; i++)
		{
			if (lowerTitle.Contains(realWorldPrizeSubstrings[i]) || lowerDescription.Contains(realWorldPrizeSubstrings[i]))
			{
				return true;
			}
		}

		return false;
	}

	// CHECK FOR RECENTLY PLAYED WON TOURNAMENTS ///////////////////////////////////////////////////////////////////////////

	private void CheckForRecentTournaments()
	{
		bool recentTournamentBeingShown = false;
		DebugLog("CheckForRecentTournaments(): Checking for finished matches in '" + matchesRecentlyPlayed.Count + "' recent ones");
		for (int i = 0; i < matchesRecentlyPlayed.Count; i++)
		{
			MatchInfo match = matchesRecentlyPlayed[i];
			if (matchesRecentlyPlayed[i].IsValid())
			{
				string url = baseUrl + "/matches/" + match.matchId;

				ValreVoGetRequest(url, gamePublicApiKey, (responseCode, text) =>
				{
					if (!recentTournamentBeingShown)
					{
						GetMatchDetailsResponse response = JsonUtility.FromJson<GetMatchDetailsResponse>(text);
						if (string.IsNullOrEmpty(text))
						{
							Debug.LogError("Could not get GetMatchDetailsResponse for match '" + match.matchId + "', returned text was null.");
						}
						else
						{
							TimeSpan timeUntilEnd = response.tournamentDetails.GetEndDate() - DateTime.UtcNow;

							if (timeUntilEnd.TotalMilliseconds < 0)
							{
								// Got a recently ended one, show it first
								DebugLog("Found recently finished match '" + match.matchId + "' in tournament '" + match.tournamentId + "', time left = '" + timeUntilEnd + "'");

								// Won Prizes are show first, then the others
								if (DoesTournamentContainRealWorldPrizes(response.tournamentDetails))
								{
									DebugLog("Tournament '" + match.tournamentId + "' / match '" + match.matchId + "' has real world prizes, checking for unclaimed/unfulfilled ones before showing recent tournament popup.\nFull response text = '" + text + "'");
									recentTournamentBeingShown = AwardRealWorldPrizesIfWonAny(response, match.tournamentId, match.matchId);
								}
								else
								{
									recentTournamentBeingShown = true;
									ShowRecentTournament(response);
								}
							}
						}
					}
				}, null);
			}
		}
	}

	private bool DoesTournamentContainRealWorldPrizes(GetMatchDetailsResponse_TournamentDetails _tournamentDetails)
	{
		if (_tournamentDetails.prizeBundles != null)
		{
			for (int j = 0; j < _tournamentDetails.prizeBundles.Length; j++)
			{
				if (IsRealWorldPrize(_tournamentDetails.prizeBundles[j]))
				{
					return true;
				}
			}
		}

		return false;
	}

	private bool AwardRealWorldPrizesIfWonAny(GetMatchDetailsResponse _matchDetails, string _tournamentId, string _matchId)
	{
		if (_matchDetails.awardedPrizes != null && _matchDetails.awardedPrizes.Length > 0)
		{
			// UNCLAIMED: needs the 'Get' button to appear and a claimed to be called to open the URL
			// CLAIMED: claimed already, but the user has backed out, they will want to be able to go to the website just in case, so show the popup but ONLY SHOW THIS ONE ONCE
			// FULFILLED: claimed and the user has actually gone to the external site and used their voucher, remove it from the list
			GetMatchDetailsResponse_AwardedPrize awardedPrize = _matchDetails.awardedPrizes[0];
			switch (awardedPrize.status.ToUpper())
			{
				case "UNCLAIMED":
				case "CLAIMED":
					string thisAwardedPrizeId = awardedPrize.awardedPrizeId;
					if (!awardedPrizeClaimTimes.ContainsKey(thisAwardedPrizeId) || Time.time > awardedPrizeClaimTimes[thisAwardedPrizeId])  // Span the popup several times over 2 minutes
					{
						DebugLog("Prize '" + awardedPrize.prizeTitle + "' status = '" + awardedPrize.status + ": not already shown in the last while, showing popup.");
						if (!awardedPrizeClaimTimes.ContainsKey(thisAwardedPrizeId))
						{
							awardedPrizeClaimTimes.Add(thisAwardedPrizeId, Time.time + 120);
						}
						else
						{
							awardedPrizeClaimTimes[thisAwardedPrizeId] = Time.time + 120;
						}
						ShowRecentTournament(_matchDetails);
						return true;
					}
					else
					{
						DebugLog("Prize '" + awardedPrize.prizeTitle + "' status = '" + awardedPrize.status + ": shown in the last while (" + (int)(awardedPrizeClaimTimes[thisAwardedPrizeId] - Time.time) + "s ago), not re-showing popup just yet.");
					}
					break;

				case "FULFILLED":
					DebugLog("Prize '" + awardedPrize.prizeTitle + "' status = '" + awardedPrize.status + "', removing from list.");

					// Remove from 'RecentlyPlayed' list if shown once
					RemoveMatchRecentlyPlayed(new MatchInfo(_tournamentId, _matchId));
					break;

				default:
					throw new UnityException("Unhandled Awarded Prize status '" + awardedPrize.status + "'");
			}
		}

		return false;
	}

	private void ShowRecentTournament(GetMatchDetailsResponse _matchDetails)
	{
		recentTournamentPopup.gameObject.SetActive(false);

		currentMatch = new MatchInfo(_matchDetails.tournamentDetails.tournamentId, _matchDetails.matchId);

		DebugLog("ShowRecentTournament: Getting player's leaderboard rank for tournament '" + currentMatch.tournamentId + "', match '" + currentMatch.matchId + "'");

		string urlRankOnly = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?currentPlayerNeighbors=1";
		ValreVoGetRequest(urlRankOnly, gamePublicApiKey, (responseCode, text) =>
		{
			if (string.IsNullOrEmpty(text))
			{
				throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");
			}
			GetMatchLeaderboardResponse response = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
			if (response == null || response.currentPlayer == null)
			{
				throw new UnityException("Could not get or parse leaderboard\ntext = " + text);
			}
			DebugLog("Got valid leaderboard response, text = " + text);

			// Get player's rank and see which prize it matches
			GetMatchDetailsResponse_PrizeBundle[] prizeBundles = _matchDetails.tournamentDetails.prizeBundles;
			int rank = response.currentPlayer.rank;
			for (int i = 0; i < prizeBundles.Length; i++)
			{
				GetMatchDetailsResponse_PrizeBundle thisPrizeBundle = prizeBundles[i];
				if (thisPrizeBundle.rankFrom <= rank && thisPrizeBundle.rankTo >= rank)
				{
					DebugLog("Player's rank (" + rank + ") matches prize '" + thisPrizeBundle.title + "'");

					string awardedPrizeId = _matchDetails.awardedPrizes != null && _matchDetails.awardedPrizes.Length > 0 ? _matchDetails.awardedPrizes[0].awardedPrizeId : null;

					recentTournamentPopup.Init(this, _matchDetails.tournamentDetails, _matchDetails.matchId, rank, thisPrizeBundle, awardedPrizeId);
					recentTournamentPopup.gameObject.SetActive(true);
				}
			}

			// Still need to show this to view leaderboard and play again
			if (!recentTournamentPopup.gameObject.activeSelf)
			{
				DebugLog("Player's rank (" + rank + ") did not match any prizes.");
				recentTournamentPopup.Init(this, _matchDetails.tournamentDetails, _matchDetails.matchId, rank, null);
				recentTournamentPopup.gameObject.SetActive(true);
			}
		}, null);
	}

	#region Tournament ///////////////////////////////////////////////////////////////////////////////////////

	public void CloseTournamentsBrowser()
	{
		CloseValreVo();
	}


	// Called by TournamentListItem when one is clicked by user, _tournament is one of those created in GetTournaments(),
	// start by displaying Tournament Details screen (start match occurs on that screen with the Enter button)
	public void TournamentSelected(GetTournamentListResponse_Tournament _tournament)
	{
		lastTournamentEntered = _tournament;

		browseTournamentsScreen.SetActive(false);

		currentMatch.tournamentId = lastTournamentEntered.tournamentId;
		currentMatch.matchId = null;
		tournamentDetails.Init(this, lastTournamentEntered);

		// Check for Tournament already played if so we can enable the 
		// leaderboard button on tournament details
		tournamentDetails.enableLeaderboardButton = CheckTournamentForRecentlyPlayedMatch(currentMatch.tournamentId);

		tournamentDetails.gameObject.SetActive(true);
	}

	private bool CheckTournamentForRecentlyPlayedMatch(string _tournamentId)
	{
		for (int i = 0; i < matchesRecentlyPlayed.Count; i++)
		{
			MatchInfo match = matchesRecentlyPlayed[i];
			if (match.tournamentId == _tournamentId)
			{
				currentMatch.matchId = match.matchId;  // Enable leaderboard for matchId we found here
				DebugLog("Found previous match '" + currentMatch.matchId + "' in tournament '" + _tournamentId + "', getting best score from this match");
				CheckMatchForHighestScore(currentMatch.matchId);
				return true;
			}
		}

		// If we've got here it means we're entering this tournament for the 1st time (or the first time since reinstaling the app)
		highestScore = 0;
		return false;
	}

	private void CheckMatchForHighestScore(string _matchId)
	{
		string urlMatch = baseUrl + "/matches/" + _matchId;
		ValreVoGetRequest(urlMatch, gamePublicApiKey, (responseCode, text) =>
		{
			if (string.IsNullOrEmpty(text))
			{
				highestScore = 0;
				Debug.LogError("Could not get GetMatchDetailsResponse, returned text was empty.");
			}
			else
			{
				GetMatchDetailsResponse response = JsonUtility.FromJson<GetMatchDetailsResponse>(text);
				highestScore = response.score;
				DebugLog("Score from previous play of match '" + currentMatch.matchId + "' = '" + highestScore + "'\nResponse text = " + text);
			}
		}, null);
	}


	// POST /tournaments/{tournamentId}/enter
	// Called once user confirms they want to enter this tournament, starts gameplay after selecting / entering a match
	public void PlayTournamentMatch()
	{
		string attributes = RefreshPlayerAttributes();
		string parameters = "{\"playerAttributes\":" + attributes + "}";

		if (currentMatch.IsValid())
		{
			DebugLog("Already have a valid matchId '" + currentMatch.matchId + "', playing that one.");

			string urlMatchEnter = baseUrl + "/matches/" + currentMatch.matchId + "/enter";
			ValreVoPostRequest(urlMatchEnter, parameters, gamePublicApiKey, true,
				(responseCode, text) =>
				{
					EnterMatchResponse response = JsonUtility.FromJson<EnterMatchResponse>(text);

					if (string.IsNullOrEmpty(text))
					{
						throw new UnityException("Could not get EnterMatchResponse, returned text was null");
					}

					if (response.matchId != currentMatch.matchId)
					{
						Debug.LogError("Something's gone wrong, matchId in response doesn't match.\nResponse text = '" + text + "'");
					}

					tournamentDetails.gameObject.SetActive(false);

					startState = StartStates.SubmitScore;

					StartGameplay(response.metadata);
				}, null);
		}
		else
		{
			string url = baseUrl + "/tournaments/" + currentMatch.tournamentId + "/enter";

			EnterTournamentResponse response = null;
			ValreVoPostRequest(url, parameters, gamePublicApiKey, true,
				(responseCode, text) =>
				{
					response = JsonUtility.FromJson<EnterTournamentResponse>(text);
					if (string.IsNullOrEmpty(text))
					{
						throw new UnityException("Could not get EnterTournamentRepsonse, returned text was null");
					}

					// Player Api response
					currentMatch.matchId = response.matchId;

					// It won't get populated by 'OnEnabled()' here as we haven't got a leaderboard yet
					tournamentDetails.enableLeaderboardButton = true;

					DebugLog("Entered tournament '" + currentMatch.tournamentId + "', match ID '" + currentMatch.matchId + "', attemptsRemaining = " + response.attemptsRemaining + "\nFull response text = " + text);

					tournamentDetails.gameObject.SetActive(false);

					startState = StartStates.SubmitScore;

					// Start gameplay, metadata describes which Level / Game to play
					StartGameplay(response.metadata);
				}, null);
		}
	}

	// Closes Tournament Details screen when user clicks back arrow
	public void CloseTournamentDetails()
	{
		tournamentDetails.gameObject.SetActive(false);
		browseTournamentsScreen.SetActive(true);
		currentMatch = new MatchInfo();
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////

	#region Leaderboard ///////////////////////////////////////////////////////////////////////////////////////


	// Called by TournamentDetails and internally at end of game to update % / score
	public void ViewLeaderboard(int _currentPlayerNeighbors, int _limit)
	{
		// from the back end, we get both the leaderboard and our score, so populate two displays => "your score" and a 'most popular top score'
		DebugLog("Viewing leaderboard for tournament ID '" + currentMatch.tournamentId + "', matchId '" + currentMatch.matchId + "'");

		// Clear off old leaderboards
		while (leaderboardListParent.childCount > 0)
		{
			DestroyImmediate(leaderboardListParent.GetChild(leaderboardListParent.childCount - 1).gameObject);
		}
		if (yourScoreListItemParent != null)
		{
			for (int i = 0; i < yourScoreListItemParent.childCount; i++)
			{
				Destroy(yourScoreListItemParent.GetChild(i).gameObject);
			}
		}

		string urlMatch = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?limit=" + _limit;
		ValreVoGetRequest(urlMatch, gamePublicApiKey,
			(responseCode, text) =>
			{
				if (string.IsNullOrEmpty(text))
				{
					throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");
				}
				GetMatchLeaderboardResponse response = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
				if (response == null || response.currentPlayer == null)
				{
					throw new UnityException("Could not get or parse leaderboard\ntext = " + text);
				}
				string resultText = "Got leaderboard, with current player '" + response.currentPlayer.playerName + "' rank '" + response.currentPlayer.rank + "'";
				if (response.leaderboard != null)
				{
					resultText += " and '" + response.leaderboard.Length + "' other items.";
				}
				else
				{
					resultText += " but no other items in the 'leaderboard' array.";
				}
				resultText += "\nfull response text: " + text;
				DebugLog(resultText);

				PopulateLeaderboard(response, _currentPlayerNeighbors);
			}, null);

		urlMatch = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?currentPlayerNeighbors=" + _currentPlayerNeighbors + "&limit=" + _limit;
		ValreVoGetRequest(urlMatch, gamePublicApiKey,
			(responseCode, text) =>
			{
				if (string.IsNullOrEmpty(text))
				{
					throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");
				}
				GetMatchLeaderboardResponse response = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
				if (response == null || response.currentPlayer == null)
				{
					throw new UnityException("Could not get or parse leaderboard\ntext = " + text);
				}
				string resultText = "Got leaderboard, with current player '" + response.currentPlayer.playerName + "' rank '" + response.currentPlayer.rank + "'";
				if (response.leaderboard != null)
				{
					resultText += " and '" + response.leaderboard.Length + "' other items.";
				}
				else
				{
					resultText += " but no other items in the 'leaderboard' array.";
				}
				resultText += "\nfull response text: " + text;
				DebugLog(resultText);

				PopulateLeaderboard(response, _currentPlayerNeighbors, _isYourScore: true);
			}, null);
	}


	public void ViewLeaderboard()
	{
		ViewLeaderboard(1, leaderboardItemsToShow);
	}

	private void PopulateLeaderboard(GetMatchLeaderboardResponse _response, int _playerNeighbours, bool _isYourScore = false)
	{
		tournamentDetails.gameObject.SetActive(false);

		if (leaderboardEventTitleLabel != null)
		{
			leaderboardEventTitleLabel.text = LocManager.Instance.Get(ValreVoManager.lastTournamentEntered.title);
		}

		if (leaderboardEventTitleTextMesh != null)
		{
			leaderboardEventTitleTextMesh.text = LocManager.Instance.Get(ValreVoManager.lastTournamentEntered.title);
		}

		leaderboardScreen.SetActive(true);

		if (_response.leaderboard != null)
		{
			int currentPlayerRank = _response.currentPlayer.rank;
			int rankMax = 0;
			for (int i = 0; i < _response.leaderboard.Length; i++)
			{
				GetMatchLeaderboardResponse_LeaderboardItem player = _response.leaderboard[i];
				if (player.isCurrentPlayer)
				{
					currentPlayerRank = player.rank;
				}
				if (player.rank > rankMax)
				{
					rankMax = player.rank;
				}
			}
			DebugLog("currentPlayerRank = " + currentPlayerRank + ", rankMax = " + rankMax);

			if (currentPlayerRank == 0)
			{
				_playerNeighbours = int.MaxValue;
			}
			else if (rankMax > _playerNeighbours)
			{
				if (currentPlayerRank < _playerNeighbours)
				{
					currentPlayerRank = _playerNeighbours;
				}
				else if (currentPlayerRank > rankMax - _playerNeighbours)
				{
					currentPlayerRank = rankMax - _playerNeighbours;
				}
			}

			for (int i = 0; i < _response.leaderboard.Length; i++)
			{
				PopulateLeaderboardItem(_response.leaderboard[i], _isYourScore);
			}
		}
		else
		{
			PopulateLeaderboardItem(_response.currentPlayer, _isYourScore);
		}
	}

	private void PopulateLeaderboardItem(GetMatchLeaderboardResponse_LeaderboardItem _player, bool _isYourScore = false)
	{
		GameObject listItemGO = Instantiate<GameObject>(leaderboardListItemPrefab, _isYourScore ? yourScoreListItemParent : leaderboardListParent);
		LeaderboardListItem item = listItemGO.GetComponent<LeaderboardListItem>();
		item.Init(_player, _isYourScore ? true : _player.isCurrentPlayer);
	}

	public void CloseLeaderboardsScreen()
	{
		leaderboardScreen.SetActive(false);
		GetTournaments(TournamentFilterBys.live);
		CheckForRecentTournaments();
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////

	#region Placeholder Game ///////////////////////////////////////////////////////////////////////////////////////

	// Called from outside when a tournament game has finished
	public static void GameHasFinished(int _score)
	{
		if (_score > highestScore)
		{
			highestScore = _score;
		}
	}

	public void PlaceholderGameFinishPressed()
	{
		int newScore;
		if (int.TryParse(placeholderScoreLabel.text, out newScore))
		{
			GameHasFinished(newScore);

			placeholderGameScreen.SetActive(false);

			startState = StartStates.SubmitScore;

			OnEnable();  // Will naturally trigger next function

		}
		else
		{
			throw new UnityException("Could not parse '" + placeholderScoreLabel.text + "' into a valid number");
		}
	}

	private void SubmitGameScore()
	{
		DebugLog("Submitting game score of " + highestScore);

		SubmitScoreRequest request = new SubmitScoreRequest()
		{
			score = highestScore,
		};
		string urlScore = baseUrl + "/matches/" + currentMatch.matchId + "/score";
		string parameters = JsonUtility.ToJson(request);
		ValreVoPutRequest(urlScore, parameters, gamePublicApiKey, (responseCode, text) =>
		{
			DebugLog("Submitted score for match '" + currentMatch.matchId + "', response text:\n" + text);

			SetMatchRecentlyPlayed(currentMatch);

			ViewLeaderboard();
		}, (responseCode, text) =>
		{
			DebugLog("Failed to submitted score! Response text:\n" + text);
			ShowError("NETWORK ERROR", text);
		});
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////

	#region Matches Recently Played ///////////////////////////////////////////////////////////////////////////////////////

	private void LoadMatchesRecentlyPlayed()
	{
		string json = PlayerPrefs.GetString(playerPrefsKey_matchesRecentlyPlayed);
		matchesRecentlyPlayed.Clear();
		if (!string.IsNullOrEmpty(json))
		{
			MatchInfoArray matchArray = JsonUtility.FromJson<MatchInfoArray>(json);
			DebugLog("Matches recently played total = '" + matchArray.matches.Length + "', json = '" + json + "'");

			if (matchArray.matches != null && matchArray.matches.Length > 0)
			{
				for (int i = 0; i < matchArray.matches.Length; i++)
				{
					matchesRecentlyPlayed.Add(matchArray.matches[i]);
				}
			}
		}
	}

	private void SetMatchRecentlyPlayed(MatchInfo _matchInfo)
	{
		if (!_matchInfo.IsValid())
		{
			Debug.LogError("Invalid tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "'");
		}
		else if (matchesRecentlyPlayed.Contains(_matchInfo))
		{
			DebugLog("Match '" + _matchInfo.matchId + "' is already in the recently played list");
		}
		else
		{
			DebugLog("Adding tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' to matchesRecentlyPlayed");
			matchesRecentlyPlayed.Add(new MatchInfo(_matchInfo.tournamentId, _matchInfo.matchId));

			SaveMatchesRecentlyPlayed();
		}
	}

	private void SaveMatchesRecentlyPlayed()
	{
		MatchInfoArray matchArray = new MatchInfoArray()
		{
			matches = matchesRecentlyPlayed.ToArray()
		};
		string json = JsonUtility.ToJson(matchArray);
		DebugLog("Saving matchesRecentlyPlayed:\n" + json);
		PlayerPrefs.SetString(playerPrefsKey_matchesRecentlyPlayed, json);
		PlayerPrefs.Save();
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////

	#region Prizes ///////////////////////////////////////////////////////////////////////////////////////

	// Called from RecentTournamentPopup
	public void AwardPrize(string _tournamentId, string _matchId, GetCommonResponse_PrizeBundle _prizeBundle, string _awardedPrizeId)
	{
		if (_prizeBundle == null)
		{
			throw new UnityException("Could not award prize, _prizeBundle is null");
		}
		if (_prizeBundle.prizeIds == null || _prizeBundle.prizeIds.Length == 0)
		{
			throw new UnityException("Could not award prize '" + _prizeBundle.title + "', it contains no valid prizeIds.");
		}

		if (IsRealWorldPrize(_prizeBundle))
		{
			DebugLog("Prize '" + _prizeBundle.title + "' is a real world prize, opening URL");
			OpenRealWorldPrizeClaimingURL(_awardedPrizeId);
			CloseRecentTournamentDetails(null, null);  // So we don't remove the recently played match from the list [match status will become FULFILLED]
		}
		else
		{
			DebugLog("Prize '" + _prizeBundle.title + "' is an in-app prize, awarding player");
			if (!PrizeClaimed(_prizeBundle.title))
			{
				Debug.LogError("Problem processing prize '" + _prizeBundle.title + "', description '" + _prizeBundle.description + "'");
			}
			CloseRecentTournamentDetails(_tournamentId, _matchId);
		}

	}

	public FeaturedPrizeInfo GetFeaturedPrizeInfo([NotNull] GetCommonResponse_PrizeBundle _prizeBundle)
	{
		string title = _prizeBundle.title.ToLower();
		string description = _prizeBundle.description.ToLower();

		for (int i = 0; i < featuredPrizesInfo.Length; i++)
		{
			FeaturedPrizeInfo prize = featuredPrizesInfo[i];
			string titleSubstring = prize.titleSubstringToMatch.ToLower();
			string dontMatchSubstring = string.IsNullOrEmpty(prize.titleSubstringToNotMatch) ? string.Empty : prize.titleSubstringToNotMatch.ToLower();

			if (title.Contains(titleSubstring) || description.Contains(titleSubstring))
			{
				if (!title.Contains(dontMatchSubstring) && !description.Contains(dontMatchSubstring))
				{
					return prize;
				}
			}
		}

		DebugLog($"Could not find Featured Prize Info matching prizeBundle '{_prizeBundle.title}', no Store URL for previewing this one");
		return null;
	}

	// POST /prizes/claim to get a magic URL, open this URL in-game
	private void OpenRealWorldPrizeClaimingURL(string _awardedPrizeId)
	{
		ClaimPrizeListRequest request = new ClaimPrizeListRequest()
		{
			awardedPrizeIds = new string[] { _awardedPrizeId }
		};

		string url = baseUrl + "/prizes/claim";

		string parameters = JsonUtility.ToJson(request);
		ClaimPrizeListResponse response = null;
		ValreVoPostRequest(url, parameters, gamePublicApiKey, _includeSessionId: true,
			(responseCode, text) =>
			{
				response = JsonUtility.FromJson<ClaimPrizeListResponse>(text);
				if (string.IsNullOrEmpty(text))
				{
					throw new UnityException("Could not get ClaimPrizeListResponse, returned text was null");
				}
				if (response.failedAwardedPrizeIds != null && response.failedAwardedPrizeIds.Length > 0)
				{
					Debug.LogError("Failed to claim '" + response.failedAwardedPrizeIds.Length + " prizes!");
					for (int i = 0; i < response.failedAwardedPrizeIds.Length; i++)
					{
						DebugLog("Failed to claimed prize: '" + response.failedAwardedPrizeIds[i] + "'");
					}
				}
				else
				{
					if (response.prizes == null || response.prizes.Length == 0)
					{
						Debug.LogError("No repsonse.prizes found - no valid prize to claim! Repsonse text = '" + text + "'");
						return;
					}
					if (response.prizes != null && response.prizes.Length > 1)
					{
						Debug.LogWarning("More than one claimed prizes not handled ('" + response.prizes.Length + "' in list), using first one.");
					}

					// V2 is encrypted with the device's public key, to ensure it gets to the right person, V1 is the "old" way which is the same for all users
					ClaimPrizeListResponse_ClaimedPrize prize = response.prizes[0];
					string encryptedPrizeInfo = prize.encryptedPrizeInfoV2;
					bool use4096BitOAEP = true;
					if (string.IsNullOrEmpty(encryptedPrizeInfo))
					{
						encryptedPrizeInfo = prize.encryptedPrizeInfo;
						use4096BitOAEP = false;
					}
					DebugLog("Claimed prize '" + encryptedPrizeInfo + "' for match '" + prize.matchId + "', opening URL '" + prize.prizeInfo + "'");

					string prizeInfoUrl;
					if (!string.IsNullOrEmpty(encryptedPrizeInfo))
					{
						prizeInfoUrl = ValreVoEncryption.Crypto.Decrypt(privateKey, encryptedPrizeInfo, use4096BitOAEP);
						DebugLog("Decrypted prize.encryptedPrizeInfo '" + encryptedPrizeInfo + "' into claim URL '" + prizeInfoUrl + "'");
					}
					else if (!string.IsNullOrEmpty(prize.prizeInfo))
					{
						prizeInfoUrl = prize.prizeInfo;
						DebugLog("Using plain text prize.prizeInfo for claim URL '" + prizeInfoUrl + "'");
					}
					else
					{
						throw new UnityException("Could not find valid prize claim URL in prizeInfo or encryptedPrizeInfo!");
					}
					Application.OpenURL(prizeInfoUrl);
				}
			}, null);
	}

	public void CloseRecentTournamentDetails(string _tournamentId, string _matchId)
	{
		if (!string.IsNullOrEmpty(_tournamentId) && !string.IsNullOrEmpty(_matchId))
		{
			// No use seeing the prize and re-showing it
			RemoveMatchRecentlyPlayed(new MatchInfo(_tournamentId, _matchId));
		}
		recentTournamentPopup.gameObject.SetActive(false);
		GetTournaments();
		CheckForRecentTournaments();
	}

	private void RemoveMatchRecentlyPlayed(MatchInfo _matchInfo)
	{
		if (!_matchInfo.IsValid())
		{
			Debug.LogError("Invalid tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "'");
		}
		else if (matchesRecentlyPlayed.Remove(_matchInfo))
		{
			DebugLog("Removed tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' from matchesRecentlyPlayed");
			SaveMatchesRecentlyPlayed();
		}
		else
		{
			Debug.LogError("Could not find tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' to remove from recently played list");
		}
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////

	#region Admin ///////////////////////////////////////////////////////////////////////////////////////

	[SerializeField, Header("Admin - Hierarchy")]
	private GameObject adminHierarchy;
	[SerializeField]
	private Text adminConsoleText;

	private void AddToLog(string _text)
	{
		consoleLines.Add(_text);
		if (consoleLines.Count > adminConsoleTextLines)
		{
			consoleLines.RemoveAt(0);
		}
		consoleSb.Length = 0;
		for (int i = 0; i < consoleLines.Count; i++)
		{
			consoleSb.Append(consoleLines[i]);
			consoleSb.Append("\n");
		}
		adminConsoleText.text = consoleSb.ToString();

		if (debugLogging)
		{
			Debug.Log(_text);
		}
	}

	[SerializeField, Header("Admin - Add Prizes")]
	private AddPrizeListRequest prizesToAdd;


	public void AddPrizes()
	{
		if (prizesToAdd.prizes.Length == 0)
		{
			AddToLog("'Prizes To Add' not set in the Inspector!");
			return;
		}
	}

	[SerializeField, Header("Admin - Add Requirements")]
	private RequirementListType_GPS[] requirementsGPS;  // Can see store
	[SerializeField]
	private RequirementListType_Range[] requirementsRange;  // More than $100?
	[SerializeField]
	private RequirementListType_Regex[] requirementsRegex;  // Does our receipt look legit (how do we receive it?)
	[SerializeField]
	private RequirementListType_Value[] requirementsValue;  // Do we have a receipt?

	public void AddRequirements()
	{
		if (requirementsGPS.Length + requirementsRange.Length + requirementsRegex.Length + requirementsValue.Length == 0)
		{
			AddToLog("No requirements set in the Inspector!");
			return;
		}
	}

	[Header("Admin - Add Tournament")]
	public AddTournamentRequest[] tournamentsToAdd;

	public void AddTournament(int _index)
	{
		AddTournamentRequest request = tournamentsToAdd[_index];
		if (string.IsNullOrEmpty(request.title) || request.dateEnd == 0 || request.dateStart == 0 || string.IsNullOrEmpty(request.description))
		{
			AddToLog("'Tournament' not set up in the Inspector!");
			return;
		}
	}

	public void CloseTournament()
	{
		if (string.IsNullOrEmpty(tournamentIdToClose))
		{
			AddToLog("'Tournament Id To Close' not set up in the Inspector!");
			return;
		}
	}

	#endregion ///////////////////////////////////////////////////////////////////////////////////////





	// The tournament service's address and keys: a setting (the start's) may point them at another server.
	public static string gamePublicKey = "YOUR_GAME_PUBLIC_KEY";
	public static string gamePublicApiKey = "YOUR_GAME_API_KEY";
	private const bool gameUses4096BitEncryption = true;

	public static string baseUrl = "https://api.amazonpinata.com/v1";


	private const int remoteSettingsVersionSupported = 1;

	private void OnEnabled_GameSpecific()
	{
		MapController.Instance.uiCurrency.TryShowPlusButton(false);
	}

	public void CloseValreVo()
	{
		PanelManager.Instance.DisableScreen(PanelID.ValreVo);
		PanelManager.Instance.EnableScreen(PanelID.MapHUD);
		MapController.Instance.uiCurrency.TryShowPlusButton(true);
	}

	private void StartGameplay(string _tournamentMetaData)
	{
		DebugLog("Starting gameplay from metadata: '" + _tournamentMetaData + "':");

		PanelManager.Instance.DisableScreen(PanelID.ValreVo);
		MapController.Instance.PlayTournament();

		placeholderGameScreen.SetActive(true);
	}

	private void ShowError(string _title, string _errorMessage)
	{
		Debug.LogError("Error!\n" + _title + ": " + _errorMessage);

		var popupInfo = new PopupMessageBase.PopupInfo(
			"Event Error!",
			null,
			"An error occured while connecting to the Events. " + _title + ": " + _errorMessage,
			"OK",
			PopupWindowContainer.PopupIDs.Default,
			null);
		MapController.Instance.popupController.PopupOrQueue(popupInfo);

		PanelManager.Instance.TurnOffScreenImmediately(PanelID.ValreVo);
		CloseValreVo();
	}

	private void ShowUpdateRequiredMessage()
	{
		var popupInfo = new PopupMessageBase.PopupInfo(
			string.Empty,
			null,
			"Please update to the latest version of Dumb Ways To Die 2 to enter Events",
			string.Empty,
			PopupWindowContainer.PopupIDs.Default,
			OpenAppOrPlayStore);
		MapController.Instance.popupController.PopupOrQueue(popupInfo);
	}

	private void OpenAppOrPlayStore()
	{
#if UNITY_ANDROID
		Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
#endif
		CloseValreVo();
	}

	public string GetClaimOrCloseText(bool claim)
	{
		return LocManager.Instance.Get(LocManager.Categories.Overworld, claim ? "general_claim" : "general_continue");
	}



	// Awards in-app tokens for prizes whose title names the place won
	private bool PrizeClaimed(string _prizeTitle)
	{
		bool prizeRecognised = true;
		if (_prizeTitle.ToLower().Contains("first"))
		{
			Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, RemoteSettingsHandler.GetInt(RemoteSettingsHandler.Keys_Ints.ValreVo_FirstPrizeTokens, 10));
		}
		else if (_prizeTitle.ToLower().Contains("second"))
		{
			Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, RemoteSettingsHandler.GetInt(RemoteSettingsHandler.Keys_Ints.ValreVo_SecondPrizeTokens, 5));
		}
		else if (_prizeTitle.ToLower().Contains("third"))
		{
			Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, RemoteSettingsHandler.GetInt(RemoteSettingsHandler.Keys_Ints.ValreVo_ThirdPrizeTokens, 3));
		}
		else
		{
			Debug.LogError("Prize '" + _prizeTitle + "' not recognised, not rewarding any tokens");
			prizeRecognised = false;
		}
		Inventory.Currencies.Save(Inventory.CurrencyTypes.Tokens);
		return prizeRecognised;
	}

	#region Player Attributes ///////////////////////////////////////////////////////////////////////////////////////

	public enum PlayerSkills
	{
		Beginner,
		Intermediate,
		Expert,
	}
	private PlayerSkills GetPlayerSkill()
	{
		// Every device currently reports as a beginner
		return PlayerSkills.Beginner;
	}


	#endregion ///////////////////////////////////////////////////////////////////////////////////////

	public enum MatchFilterBys
	{
		ClaimedPrizes,
		UnclaimedPrizes,
		FulfilledPrizes,
		PrizesWon,
		NoPrizesWon,
		Live,
		All,
	}

	public enum MatchTypes
	{
		Developer,
		PlayerGenerated,
		All,
	}

	public enum Periods
	{
		all,
		day,
		week,
		month,
	}

	public enum StartStates
	{
		RegOrAuth,
		SubmitScore,
	}

	public enum TournamentFilterBys
	{
		live,
		upcoming,
	}

	private bool IsEventsVersionSupported(out int _remoteVersion)
	{
		_remoteVersion = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.Keys_Ints.ValreVo_EventsVersion, 0);
		return remoteSettingsVersionSupported >= _remoteVersion;
	}
}
