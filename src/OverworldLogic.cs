/*
 * Coordinates the overworld map as one scene object; Awake stores it in the static Instance field,
 * and each static helper returns early while Instance is unset. Stations call SetTrainDestination,
 * which disables station taps, hands the node to OverworldTrain, moves the geo pin and may pick a
 * safety node on the new path. The train calls TrainPassedNode for each node it passes. At the
 * target this re-enables stations and shows the station popup. At the chosen safety node it pauses
 * the train and starts the safety minigame. Update keeps time of day in step with the clock,
 * follows the moving train with the camera and offers a quit popup on Escape. Camera input
 * blocking is reference-counted.
 */
using System.Collections.Generic;
using BELMEZA.Minigame;
using UnityEngine;

public class OverworldLogic : MonoBehaviour
{
	public static bool hasSeenSessionStartupBillboard = false;

	public static OverworldLogic Instance;

	[SerializeField]
	OverworldTrain train;
	[SerializeField]
	NodeMap nodeMap;
	[SerializeField]
	GameObject mapCamera;

	[SerializeField]
	GameObject mapRoot;

	[ReadOnlyAttribute]
	[SerializeField]
	TimeOfDay timeOfDay;

	public float tempSplineTension = 0.3f;

	PinchZoom cameraMovement;
	TouchCamera cameraTouch;
	PinchZoomTracking cameraTracking;

	public System.Action TimeOfDayChangedDelegate;

	/// <summary>
	/// Last station the train was sent to; stations compare against it to restore their pin and to
	/// delay repeated taps.
	/// </summary>
	public OverworldStation lastStationDestination;

	/// <summary>
	/// Number of TryBlockInput calls not yet matched by TryUnblockInput; camera input is re-enabled
	/// only when it returns to 0.
	/// </summary>
	public int blockInputRef;

	public PinchZoom CameraMovement 
	{
		get
		{
			return this.cameraMovement;
		}
	}

	public TouchCamera CameraTouch
	{
		get
		{
			return this.cameraTouch;
		}
	}

	public PinchZoomTracking CameraTracking
	{
		get
		{
			return this.cameraTracking;
		}
	}

	public NodeMap NodeMap
	{
		get
		{
			return this.nodeMap;
		}
	}

	public GameObject MapRoot
	{
		get
		{
			return this.mapRoot;
		}
	}

	public OverworldTrain Train
	{
		get
		{
			return this.train;
		}
	}

	public bool HasShownSafetyGame
	{
		get;
		set;
	}

	public bool IsInitialTrainMove
	{
		get;
		set;
	}

	public Node SafetyGameNode
	{
		get;
		set;
	}
	public TimeOfDay SystemTimeOfDay
	{
		get
		{
			int hour = System.DateTime.Now.Hour;
			// Hours 7 through 17 count as Day and all others as Night, so 17:59 is Day and 18:00
			// is Night.
			return (hour >= 7 && hour < 18) ? TimeOfDay.Day : TimeOfDay.Night;
		}
	}

	public TimeOfDay TimeOfDay
	{
		get
		{
			return this.timeOfDay;
		}

		set
		{
			// TimeOfDayChangedDelegate fires only on an actual change, not on every assignment.
			if(this.timeOfDay != value)
			{
				this.timeOfDay = value;
				if(this.TimeOfDayChangedDelegate != null)
				{
					this.TimeOfDayChangedDelegate();
				}
			}
		}
	}

	// Use this for initialization
	void Awake () 
    {
		Instance = this;
		this.HasShownSafetyGame = false;
		this.IsInitialTrainMove = true;
		this.SafetyGameNode = null;

		// Restores the last saved time of day, or the current clock's if none is saved. The value
		// goes through the property, so any attached delegate hears a change.
		this.TimeOfDay = (TimeOfDay)PlayerPrefs.GetInt("TimeOfDayLast", (int)SystemTimeOfDay);

		this.cameraMovement = this.mapCamera.GetComponentInChildren<PinchZoom>();
		this.cameraTouch = this.mapCamera.GetComponentInChildren<TouchCamera>();
		this.cameraTracking = this.mapCamera.GetComponentInChildren<PinchZoomTracking>();
    }

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	void Start()
	{   
		AudioController.PlayMusic ("Music_Map", 1.0f, 0.0f, 0.0f);
		// During a seamless travel, camera input stays blocked and the HUD hidden until
		// TravelFinished unblocks input and shows the HUD.
		if(GameStateManager.Instance.TravelRequest != null) 
		{
			TryBlockInput();
			PanelManager.Instance.DisableScreen(PanelID.MapHUD);
			GameStateManager.Instance.TravelRequest.TravelFinished += TravelFinished;
		}
		else 
		{
			ShowMapHUD();
		}

		TryShowReleaseNotes();
	}

	bool TryShowReleaseNotes()
	{
		// The key is fixed, so the update popup is queued once per save, and the seen flag is
		// written right after queuing.
		string seenKey = string.Format("seen_release_notes_{0}", "got_update");
		if(SaveState.GetBool(seenKey)) return false;

		PopupMessageBase.PopupInfo info = new PopupMessageBase.PopupInfo(
			string.Empty, null, 
			string.Empty, "OK", 
			PopupWindowContainer.PopupIDs.UpdatePopup,
			null, null);
		MapController.Instance.popupController.PopupOrQueue(info);

		SaveState.Save(seenKey, true);
		return true;
	}

	void TravelFinished(SeamlessTravelRequest _request)
	{
		TryUnblockInput();
		ShowMapHUD();
	}

	// The map's HUD, with the token counter unless in kids mode.
	public void ShowMapHUD()
	{
		// Kids mode shows the map HUD without the inventory panel.
		if(!SaveState.GetBool ("isKidsMode"))
		{
			PanelManager.Instance.EnableScreen(PanelID.Inventory);
		}
		PanelManager.Instance.EnableScreen(PanelID.MapHUD);
	}

	void Update()
	{
		// Masking with 63 checks the clock on every 64th frame, for example frames 64 and 128. The
		// saved value is rewritten only when the time of day changed.
		if((Time.frameCount & 63) == 0) {
			var oldTimeOfDay = TimeOfDay;
			TimeOfDay = SystemTimeOfDay;
			if(oldTimeOfDay != TimeOfDay) {
				PlayerPrefs.SetInt("TimeOfDayLast", (int)SystemTimeOfDay);
			}
		}

		// With no tracking and no mouse held, a moving train is followed with panning only; the
		// first placement move is excluded. A new press while tracking stops it and hands the
		// camera back to the player.
		if(!CameraTracking.IsTracking && !Input.GetMouseButton(0))
		{
			if(Train.Travelling && !this.IsInitialTrainMove)
			{
				OverworldLogic.TrackTrain(PinchZoomTracking.TrackingType.PanOnly);
			}
		}
		else if(CameraTracking.IsTracking && Input.GetMouseButtonDown (0))
		{
			OverworldLogic.StopCameraTracking();
		}

		bool gameplayActive = PanelManager.Instance.IsScreenEnabled(PanelID.MapHUD);
		if(gameplayActive)
		{
			bool overlayActive = PanelManager.Instance.IsScreenEnabled(PanelID.Popups);
			// Escape opens the quit confirmation only while the map HUD is up and no popup screen
			// is enabled.
			if (Input.GetKeyDown (KeyCode.Escape) && !overlayActive)
			{
				var quitPopup = new PopupMessageBase.PopupInfo("QUIT", null,
				                       					   		"Are you sure that you want to quit?",
				                                                "OK",
															    PopupWindowContainer.PopupIDs.YesNo,
				                                                () => { Application.Quit(); },
				                                                null);
				MapController.Instance.popupController.PopupOrQueue(quitPopup);
			}
		}
	}

	static public void StartMinigame(StationType stationType, bool logAnalytics = true)
	{
		RoundType roundType;
		MinigameType minigameType;
		StationUnlockables.GetMinigameStartInfo(stationType, out roundType, out minigameType);

		StartMinigame(roundType, minigameType, logAnalytics);
	}

	static public void StartMinigame(RoundType roundType, MinigameType minigameType, bool logAnalytics = true)
	{
		if(!Instance) return;

		// The post-pledge step is requested only if the player has not pledged today, and never
		// for quick play.
		bool showPostPledge = !GameStateManager.Instance.pledgedToday;
		if(roundType == RoundType.QuickPlay)
			showPostPledge = false;

		MinigameManager.Instance.StartRound(new RoundStartParams()
		{
			roundType = roundType, 
			minigameType = minigameType,
			onMinigameFinished = GameStateManager.Instance.OnMinigameFinished 
		});
		MinigameManager.Instance.Hide();
		GameStateManager.Instance.SetGameState(GameState.InMinigame, true, showPostPledge, null);
	}

	static public void ShowSafetyGame()
	{
		if(!Instance) return;

		AudioController.StopMusic(0.1f);
		AudioController.Play("Map_SafetyGame");

		PanelManager.Instance.DisableScreen(PanelID.Settings);
		PanelManager.Instance.DisableScreen(PanelID.Shop);
		PanelManager.Instance.DisableScreenInstant(PanelID.MapHUD);
		PanelManager.Instance.DisableScreenInstant(PanelID.Inventory);

		// When the round is left from pause, the train resumes, the map is restored as after a
		// finished round, and localized text is refreshed.
		MinigameManager.Instance.StartRound(new RoundStartParams()
		{
			roundType = RoundType.Safety, 
			minigameType = MinigameType.Train, 
			singleMinigameRound = true,
			onMinigameFinished = OnSafetyGameOver,
			onPauseExit = () =>
			{
				ResumeTrain();

				OnSafetyBonusOver();

                LocNotifier.instance.RefreshAllLocalizedText();
			}
		});
		// The map is hidden and the train paused for the round. HasShownSafetyGame is set, so
		// AddSafetyNodeToPath picks no further safety node.
		Instance.MapRoot.SetActive(false);
		Instance.HasShownSafetyGame = true;
		PauseTrain();

		AnalyticsManager.SendProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "TrainSaftyMinigame", 0);
	}

	private static void OnSafetyGameOver(MinigameResults results)
	{
		if(!Instance || results == null)
		{
			return;
		}
		Dictionary<string, object> customFields = new Dictionary<string, object>();
		customFields.Add("safety_bonus", results.safetyBonus);
		customFields.Add("safety_difficulty", results.safetyBonusDifficulty);
		customFields.Add("minigame", results.gameName);
		customFields.Add("won", results.won);

		// Reports Complete or Fail with the safety bonus as score. It then shows the bonus UI,
		// whose close callback restores the map, and resumes the train at once.
		AnalyticsManager.SendProgressionEvent(results.won ? GameAnalyticsSDK.GAProgressionStatus.Complete : GameAnalyticsSDK.GAProgressionStatus.Fail, "TrainSaftyMinigame", results.safetyBonus);
		MapController.Instance.trainSafetyUI.Show(OnSafetyBonusOver);
		ResumeTrain();
	}

	private static void OnSafetyBonusOver()
	{
		// Undoes what ShowSafetyGame hid, and stops all sounds before restarting the map music.
		ZoomCameraOut();
		Instance.MapRoot.SetActive(true);
		PanelManager.Instance.EnableScreen(PanelID.MapHUD);
		PanelManager.Instance.EnableScreen(PanelID.Inventory);
		AudioController.StopAll();
		AudioController.PlayMusic ("Music_Map", 1.0f, 0.0f, 0.0f);
	}

	static public void SetTrainDestination(Node _dest)
	{
		if(!Instance) return;

		// Null for nodes without a station; the train still travels there, but no pin or popup is
		// updated.
		OverworldStation station = _dest.GetComponent<OverworldStation>();
		foreach(OverworldStation os in OverworldLogic.Instance.NodeMap.TrainStations)
		{
			// Stations stay non-interactable until TrainPassedNode reports arrival at the train's
			// target. The train refuses a new destination while still travelling.
			os.Interactable = false;
		}
		if(!OverworldLogic.Instance.Train.SetDestination(_dest)) return;

		if(station)
		{
			station.SetActiveGeoPin (true);
			if(OverworldLogic.Instance.lastStationDestination != null && OverworldLogic.Instance.lastStationDestination != station)
			{
				OverworldLogic.Instance.lastStationDestination.SetActiveGeoPin (false);
			}
			OverworldLogic.Instance.lastStationDestination = station;
			// The DumbestOfTheDumb station uses its own popup, so the minigame popup keeps its
			// previous station type.
			if(station.StationType != StationType.DumbestOfTheDumb)
			{
				MapController.Instance.minigamePopup.SetStationType(station.StationType);
			}
		}
		// The first placement move after load is not followed by the camera.
		if(!OverworldLogic.Instance.IsInitialTrainMove) 
		{
			OverworldLogic.TrackTrain (PinchZoomTracking.TrackingType.Both);
		}

		if(!OverworldLogic.Instance.HasShownSafetyGame)
		{
			// Runs after the train has built its new NodeList, so the safety node is picked from
			// the new path.
			OverworldLogic.Instance.AddSafetyNodeToPath();
		}
	}

	static public void TrainPassedNode(Node _node)
	{
		if(!Instance) return;

		// Arrival at the target re-enables station taps and shows that station's popup. The first
		// placement move shows nothing, and arriving clears the IsInitialTrainMove flag.
		if(_node == OverworldLogic.Instance.Train.Target)
		{
			foreach(OverworldStation os in OverworldLogic.Instance.NodeMap.TrainStations)
			{
				os.Interactable = true;
			}
			OverworldStation station = _node.GetComponent<OverworldStation>();
			if(station && !OverworldLogic.Instance.IsInitialTrainMove) 
			{
				switch(station.StationType)
				{
					case StationType.DumbestOfTheDumb:
					{
						MapController.Instance.dotdPopup.Show();
						break;
					}
					default:
					{
						MapController.Instance.minigamePopup.Show();
						break;
					}
				}
				OverworldLogic.ZoomCameraOut();
				OverworldLogic.StopCameraTracking();
			}
			OverworldLogic.Instance.IsInitialTrainMove = false;
		}
		else if(_node == OverworldLogic.Instance.SafetyGameNode && !OverworldLogic.Instance.IsInitialTrainMove)
		{
			OverworldLogic.ShowSafetyGame();
			OverworldLogic.Instance.SafetyGameNode = null;
		}
	}

	static public void TrackTrain(PinchZoomTracking.TrackingType _trackingType)
	{
		if(!Instance) return;

		OverworldLogic.Instance.CameraTracking.TrackObject(OverworldLogic.Instance.Train.Leader.transform, _trackingType);
	}

	static public void StopCameraTracking()
	{
		if(!Instance) return;

		OverworldLogic.Instance.CameraTracking.StopTracking();
	}

	static public void TryBlockInput()
	{
		if(!Instance) return;

		// The count rises even when camera components are missing, so each block still needs a
		// matching unblock.
		++Instance.blockInputRef;
		if(!Instance.CameraMovement || !Instance.CameraTouch) return;
		Instance.CameraMovement.enabled = false;
		Instance.CameraTouch.enabled = false;
	}

	static public void TryUnblockInput()
	{
		if(!Instance) return;

		// Clamped at 0, so an extra unblock cannot drive the count negative and re-block later
		// unblocks.
		Instance.blockInputRef = Mathf.Max(Instance.blockInputRef - 1, 0);
		if(Instance.blockInputRef == 0) 
		{
			if (!Instance.CameraMovement || !Instance.CameraTouch) return;
			Instance.CameraMovement.enabled = true;
			Instance.CameraTouch.enabled = true;
		}
	}

	static public void ZoomCameraOut()
	{
		if(!Instance) return;

		// Zooms out by setting the child camera's field of view straight to maxZoom.
		OverworldLogic.Instance.CameraMovement.childCamera.fieldOfView = OverworldLogic.Instance.CameraMovement.maxZoom;
	}

	public void AddSafetyNodeToPath()
	{
		if(HasShownSafetyGame) return;

		// After Randomize, every safety node found in the train's NodeList overwrites
		// SafetyGameNode, so the last match in the array's new order wins. With no match, the
		// field keeps its earlier value.
		Node[] safetyNodes = this.NodeMap.SafetyNodes;
		safetyNodes.Randomize();
		for(int i = 0; i < safetyNodes.Length; ++i)
		{
			for(int j = 0; j < this.Train.NodeList.Count; ++j)
			{
				if(this.Train.NodeList[j].Node == safetyNodes[i])
				{
					SafetyGameNode = safetyNodes[i];
				}
			}
		}
	}

	static public void PauseTrain()
	{
		if(!Instance) return;

		// Stop also silences the train's arriving and loop sounds.
		Instance.Train.Stop();
	}

	static public void ResumeTrain()
	{
		if(!Instance) return;

		Instance.Train.Resume();
	}

	static public GameObject SpawnUIBackground(Transform parent = null)
	{
		// Loaded from a Resources path; a missing prefab logs an error and returns null.
		string name = "UI/OverworldBackground";
		var prefab = Resources.Load<GameObject>(name);
		if(prefab == null)
		{
			Debug.LogError(string.Format("failed to load overworld ui background at '{0}'", name));
			return null;
		}

		return Object.Instantiate(prefab.gameObject, parent);
	}
}
