/*
 * Runs one tappable station on the overworld map. It shows the station's geo pin, its star
 * highscore, a marker for unfinished achievements located there, and a saved shield state. A tap
 * sends the train to the station through OverworldLogic.SetTrainDestination. If the station is
 * already the last destination, the call waits 0.4 seconds, counted down in Update. Listeners
 * added in OnEnable refresh the stars and the marker, and OnDisable removes them. When the shield
 * pulse plays and enough shields exist overall, a reward popup grants tokens and clears every
 * station's shield.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
	[RequireComponent(typeof(Node))]
	public class OverworldStation : TouchableObject
    {
		/// <summary>
		/// ResetAllShields casts 0 through 10 to StationType, so this count has to match the
		/// station values of that enum.
		/// </summary>
		public const int TotalStations = 11;
		/// <summary>
		/// Once the total shield count reaches this, the pulse coroutine queues the all-shields
		/// reward popup.
		/// </summary>
		public const int StationShieldsToEarnToken = 6;
		
		[SerializeField]
		StationType stationType;
		/// <summary>
		/// True after SetActiveGeoPin(true) and false after SetActiveGeoPin(false); it only mirrors
		/// the last call.
		/// </summary>
		public bool activeGeoPin {
			get;
			private set;
		}

		[SerializeField]
		Animator geoPinAnimator;
		[SerializeField]
		Animator stationButtonAnimator;

		[SerializeField]
		GameObject shieldHierarchy;
		[SerializeField]
		Animator shieldAnimator;

		[SerializeField]
		GameObject starsContainer;

		[SerializeField]
		GameObject achievementMarker;

		Node stationNode;
		/// <summary>
		/// Seconds left before a repeated tap on the current destination is passed on; it only
		/// counts down while hasTrainDestDelay is set.
		/// </summary>
		float trainDestDelayTimer;
		bool hasTrainDestDelay;

		public StationType StationType{ get { return stationType; } }

		protected override void Awake () 
		{
			base.Awake ();
			this.stationNode = GetComponent<Node> ();
			this.geoPinAnimator.Play ("StartOn");
		}

		void Start()
		{
			if(starsContainer == null && stationType != StationType.DumbestOfTheDumb) {
				Debug.Log(string.Format("Failed to find stars container for station {0}", stationType));
			}
		}
		
		void OnEnable()
		{
			// Re-lights the pin when the station is enabled again while it is still the train's
			// last destination.
			if(OverworldLogic.Instance.lastStationDestination == this)
			{
				this.SetActiveGeoPin (true);
			}

			// Both listeners are registered against this object, so the single RemoveAll in
			// OnDisable detaches them.
			Observers.system.Listen<SystemObserver.AchievementComplete>(
				this, (SystemObserver.AchievementComplete ev) => {
				UpdateAchievementMarker();
			});

			Observers.game.Listen<GameObserver.StationStarHighscore>(
				this, (GameObserver.StationStarHighscore ev) => {
				UpdateStars();
			});
			
			// Refreshes right away, because events raised while the station was disabled were not
			// heard.
			UpdateStars();
			UpdateAchievementMarker();
		}

		void OnDisable()
		{
			Observers.RemoveAll(this, false);
		}

		void UpdateStars()
		{
			if(starsContainer == null) return;

			int stars = Unlockables.station.GetStarsHighscore(this.stationType);
			// A highscore of -1 means the station has none yet, so the whole star row is hidden.
			if(stars == -1) {
				starsContainer.SetActive(false);
			}
			else {
				starsContainer.SetActive(true);      
				// Children are looked up by name, "Star_Locked (1)" to "(3)" and "Star_Unlocked
				// (1)" to "(3)". With stars = 2, stars 1 and 2 show unlocked and star 3 shows
				// locked.
				for (int starIndex = 0; starIndex < 3; ++starIndex) {
					Transform lockedStar = starsContainer.transform.Find(string.Format("Star_Locked ({0})", (starIndex + 1)));
					Transform unlockedStar = starsContainer.transform.Find(string.Format("Star_Unlocked ({0})", (starIndex + 1)));

					bool unlocked = (starIndex < stars);

					lockedStar.gameObject.SetActive(!unlocked);
					unlockedStar.gameObject.SetActive(unlocked);
				}
			}
		}

		void UpdateAchievementMarker()
		{
			if(achievementMarker == null) return;

			// Hidden by default, it turns on if any active achievement that is not complete names
			// this station as its location.
			achievementMarker.SetActive(false);
			var allList = Unlockables.achievements.allActiveList;
			foreach(var achievement in allList)
			{
				if(achievement.IsComplete()) continue;
				if(achievement.def.location != this.stationType) continue;
				achievementMarker.SetActive(true);
			}
		}

		protected override void OnInteract()
		{
			base.OnInteract();
			this.SetActiveGeoPin (true);
			AudioController.Play("UI_Select_Station");

			// A tap on the station that is already the destination is deferred by 0.4 seconds.
			// UpdateTrainDelayTimer then re-sends it only if it is still the destination.
			if(OverworldLogic.Instance.lastStationDestination == this)
			{
				trainDestDelayTimer = 0.4f;
				hasTrainDestDelay = true;
			}
			else
			{
				OverworldLogic.SetTrainDestination(stationNode);
			}
		}

		public void RefreshShield(bool _kidsMode)
		{
			if(shieldHierarchy == null || shieldAnimator == null) return;

			// Kids mode hides the shield entirely, whatever state is saved.
			if(_kidsMode) {
				shieldHierarchy.SetActive(false);
			}
			else
			{
				if(shieldAnimator != null) {

					string key = SaveState.ToStationKey(stationType, "shieldActive");
					int shieldState = SaveState.GetInt(key, 0);
					// Saved state 0 hides the shield, and any positive value shows it. State 1
					// also plays the pulse and is rewritten as 2, so the pulse plays once per
					// earned shield.
					if(shieldState > 0) {
						shieldAnimator.gameObject.SetActive(true);

						if(shieldState == 1) { //pulse state
							StartCoroutine(WaitThenPlayShieldPulseAnim());
							SaveState.Save(key, 2);
						}
					}
					else {
						shieldAnimator.gameObject.SetActive(false);
					}
				}

				shieldHierarchy.SetActive(true);
			}
		}

		void Update()
		{
			var dt = Time.deltaTime;
			if(hasTrainDestDelay)
				UpdateTrainDelayTimer(dt);
		}

		void UpdateTrainDelayTimer(float dt)
		{
			this.trainDestDelayTimer -= dt;

			if(this.trainDestDelayTimer > 0f) return;

			hasTrainDestDelay = false;
			// Checked again because another station may have become the destination during the
			// wait.
			if(OverworldLogic.Instance.lastStationDestination == this)
			{
				OverworldLogic.SetTrainDestination(stationNode);
			}
		}
		
		IEnumerator WaitThenPlayShieldPulseAnim()
		{
			yield return new WaitForSeconds(0.5f);
			shieldAnimator.SetTrigger("Pulse");
			// After the pulse, if the total has reached StationShieldsToEarnToken, a further 1.5
			// seconds pass before the popup is queued. Its accept callback is
			// AllShieldsRewardCollected.
			if(StationUnlockables.GetTotalShieldCount() >= StationShieldsToEarnToken)
			{
				yield return new WaitForSeconds(1.5f);
				MapController.Instance.popupController.PopupOrQueue(
					new PopupMessageBase.PopupInfo(string.Empty, null, 
					                               string.Empty, string.Empty, 
					                               PopupWindowContainer.PopupIDs.AllShieldsReward,
					                               AllShieldsRewardCollected, null));
			}
		}
		
		void AllShieldsRewardCollected()
		{
			// Grants 3 tokens and saves them before the shields are cleared, so the count starts
			// again from zero.
			Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, 3);
			Inventory.Save();
			ResetAllShields();
		}

		static public void ResetAllShields()
		{
			for(int iStation = 0; iStation < TotalStations; ++iStation)
			{
				StationType station = (StationType)iStation;
				string key = SaveState.ToStationKey(station, "shieldActive");
				SaveState.Save(key, 0);
			}
			// All eleven keys are flushed together, and then every station's shield is redrawn
			// from the new zeros.
			SaveState.Flush();

			RailNetworkManager.Instance.RefreshAllStationsShields();
		}

		public void SetActiveGeoPin(bool enabled)
		{
			geoPinAnimator.Play (enabled ? "On" : "Off");
			// The "Touched" trigger fires only when the pin is turned on.
			if(enabled) stationButtonAnimator.SetTrigger("Touched");
			this.activeGeoPin = enabled;
		}
	}
}
