/*
 * Runs the screen shown between rounds of a minigame run. InitRound picks a life style and builds
 * three life frames. Show fills in the results, the lives, the background, the score boost sticker
 * and the flag colour, and Update counts the displayed score up and times the close. Show calls
 * InitRound itself if it was not called first. After displayTime the screen closes: when the
 * player is out of lives it first offers a rewarded ad for an extra life, then hides itself and
 * hands the results to the onClose callback. Restart resets the counted score so the next Show
 * counts up from zero.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SVGImporter;

namespace BELMEZA.Minigame {
	public class GameInterstitial : MonoBehaviour {
		[Header("Hierarchy")]
		[SerializeField] private Transform lifeFramesContainer;
		[SerializeField] private Text txtTotalScore;
		[SerializeField] private Text txtLevelCompleteScore;
		[SerializeField] private Text txtScoreBoost;
		[SerializeField] private Transform backgroundParent;
		[SerializeField] private GameObject scoreBoostSticker;
		[SerializeField] private Text scoreBoostStickerText;
		/// <summary>
		/// Sticker sprites, picked by scaling the level boost multiplier across the array; see
		/// Show.
		/// </summary>
		[SerializeField] private Sprite[] scoreBoostSprites;
		/// <summary>
		/// Shown only when the current round is a Tournament; Show sets each one every time it
		/// runs.
		/// </summary>
		[SerializeField] private GameObject[] enableOnlyInTournamentMode;

		[Header("Prefabs")]
		[SerializeField] private GameObject watchAdPopupImagePrefab;

		[SerializeField] private GameObject[] flags;

		private MinigameResults results;
		private bool initialised = false;

		[Header("Tuning")]
		[SerializeField] private float displayTime = 1.3f;
		/// <summary>
		/// Delay after Show before a lost round's life frame is killed; displayTime is the delay
		/// before closing.
		/// </summary>
		private float closeDelta = 0.3f;


		private float timeToClose;

		private bool wantsClose;
		private bool closing;

		public delegate void OnCloseF(MinigameResults results);

		private OnCloseF onClose;
		private bool hideOnClose = true;

		/// <summary>
		/// Time.fixedTime at which the screen tries to close; Update sets it to 0 once it has
		/// fired.
		/// </summary>
		private float finishTime;

		/// <summary>
		/// Score currently shown, eased toward the real score each frame; it carries over between
		/// Show calls until Restart.
		/// </summary>
		private int currentScore;

		/// <summary>
		/// Prefab the current background was built from, so Show rebuilds the background only when
		/// the round maps to a different prefab.
		/// </summary>
		private GameObject backgroundPrefab;
		private GameObject background;

		private InterstitialLifeUI[] lives;
		/// <summary>
		/// Static, so the choice carries across instances and rounds; it stops the same life style
		/// being picked twice in a row.
		/// </summary>
		private static InterstitialLifeDef lastSelectedLife;

		public void InitRound(RoundStartParams startParams) {
			initialised = true;

			var valid = new List<InterstitialLifeDef>();
			foreach (var item in Defs.misc.interstitialLifeDefs.Values) {
				// Skips the last pick unless it is the only definition, so a one-entry table still
				// yields a candidate.
				if (item == lastSelectedLife && Defs.misc.interstitialLifeDefs.Count > 1) {
					continue;
				}
				valid.Add(item);
			}

			var def = Helpers.GetWeightedRandom(valid, item => item.selectWeight);
			lastSelectedLife = def;
			GameObject life = Resources.Load<GameObject>(def.path);
			if (life == null) {
				Debug.LogError($"failed to load interstitial life at '{def.path}'");
				// Loads the life named default but keeps def, so spacing and Init still use the
				// selected definition.
				life = Resources.Load<GameObject>(Defs.misc.GetInterstitialLife("default").path);
			}

			Helpers.RemoveAllChildren(lifeFramesContainer);
			lives = new InterstitialLifeUI[3];
			for (var i = 0; i < 3; i++) {
				var lifeFrame = Instantiate(life, lifeFramesContainer);
				// Sets world x to spacing, 0 and -spacing for i = 0, 1, 2, so frame 0 sits
				// furthest right.
				lifeFrame.transform.position = new Vector3(-(i - 1) * def.spacing, lifeFrame.transform.position.y, lifeFrame.transform.position.z);
				lives[i] = lifeFrame.GetComponent<InterstitialLifeUI>();
				lives[i].Init(def);
			}
		}

		public void Show(MinigameResults results, OnCloseF onClose = null, bool hideOnClose = true) {
			if (!initialised) {
				// Initialises lazily with the manager's current round parameters.
				InitRound(MinigameManager.Instance.roundParams);
			}

			this.results = results;
			this.onClose = onClose;
			this.hideOnClose = hideOnClose;
			for (var i = 0; i < enableOnlyInTournamentMode.Length; i++) {
				enableOnlyInTournamentMode[i].SetActive(MinigameManager.Instance.roundType == RoundType.Tournament);
			}
			
			gameObject.SetActive(true);
			// Lives holds the count left, and frames above that index play their death at once.
			// Example with Lives = 1: frame 2 plays killed. If the round was won, frame 1 also
			// plays killed here; otherwise Update kills frame 1 after closeDelta.
			for (int i = 0; i < lives.Length; i++) {
				var life = lives[i];
				if (i > GameStateManager.Instance.Lives) {
					life.PlayKilled();
				}
				
				if (results.won && i == GameStateManager.Instance.Lives) {
					life.PlayKilled();
				}
			}

			var newBackground = GetBackgroundPrefab();
			// Compares prefab references. The old instance is destroyed before the new one is made
			// under backgroundParent.
			if (backgroundPrefab != newBackground) {
				if (background != null) {
					Destroy(background);
				}

				backgroundPrefab = newBackground;
				background = Instantiate(backgroundPrefab, backgroundParent);
			}
			
			
			// Resets the close state so a reused screen can close again and can kill the next life
			// again.
			closing = false;
			wantsClose = true;
			finishTime = Time.fixedTime + displayTime;
			timeToClose = Time.fixedTime + closeDelta;
			txtScoreBoost.transform.parent.gameObject.SetActive(results.scoreMultiplier > 1f);
			if (results.levelScoreBoostMultiplier > 1f) {
				scoreBoostSticker.SetActive(true);
				scoreBoostStickerText.text = "x" + results.levelScoreBoostMultiplier.ToString("#.#");
				// Maps the multiplier onto the sprite array. With 4 sprites, x1.5 gives 0.75 * 4 =
				// 3, while x2 gives 4, which is logged and clamped to 3.
				var index = (int)((results.levelScoreBoostMultiplier / 2f) * scoreBoostSprites.Length);
				if (index < 0 || index >= scoreBoostSprites.Length) {
					Debug.LogWarning($"score boost index {index} is out of range of {scoreBoostSprites.Length}");
					index = Mathf.Clamp(index, 0, scoreBoostSprites.Length - 1);
				}
				scoreBoostSticker.GetComponent<SpriteRenderer>().sprite = scoreBoostSprites[index];
			} else {
				scoreBoostSticker.SetActive(false);
			}

			SetFlagColors(flags, Defs.minigames.GetType(results.minigameType).flagColor);

			// Runs one frame of Update at once so the texts show values before the next frame.
			Update();
		}

		public GameObject GetBackgroundPrefab() {
			return GetBackgroundPrefab(results.roundType, results.minigameType);
		}

		public static void SetFlagColors(GameObject[] flags, Color color) {
			foreach (var item in flags) {
				SetFlagColor(item, color);
			}
		}

		/// <summary>
		/// Tries an SVGRenderer, then a MeshRenderer, then a SkinnedMeshRenderer, and colours the
		/// first one found and returns true. It returns false with a warning when none is present.
		/// </summary>
		public static bool SetFlagColor(GameObject flag, Color color) {
			var flagvector = flag.GetComponent<SVGRenderer>();
			if (flagvector != null) {
				flagvector.color = color;
				return true;
			}

			var flagmesh = flag.GetComponent<MeshRenderer>();
			if (flagmesh != null) {
				flagmesh.material.color = color;
				return true;
			}

			var skinnedmesh = flag.GetComponent<SkinnedMeshRenderer>();
			if (skinnedmesh != null) {
				skinnedmesh.material.color = color;
				return true;
			}

			Debug.LogWarning($"failed to set flag color on {flag.name}");
			return false;
		}

		public static string GetBackgroundResource(RoundType roundType, MinigameType minigameType) {
			// These three round types share one background; every other type uses a prefab named
			// after its MinigameType value.
			if (roundType == RoundType.QuickPlay || roundType == RoundType.DumbestOfTheDumb || roundType == RoundType.Tournament) {
				return "Interstitial/Interstitial_DumbestOfTheDumb";
			}
			return "Interstitial/Interstitial_" + minigameType.ToString();
		}

		public static GameObject GetBackgroundPrefab(RoundType roundType, MinigameType minigameType) {
			var path = GetBackgroundResource(roundType, minigameType);
			var prefab = Resources.Load<GameObject>(path);
			// When the resource is missing, loads the Normal round Extreme background instead. The
			// result is null if that one is missing too.
			if (prefab == null) {
				//fallback to extreme
				prefab = Resources.Load<GameObject>(GetBackgroundResource(RoundType.Normal, MinigameType.Extreme));
			}

			return prefab;
		}

		void Update() {
			// Reads the manager's live results for the score texts, while this.results, set by
			// Show, decides below whether a life is lost.
			var results = MinigameManager.Instance.currentResults;
			var prev = currentScore;
			// Moves 20% of the way toward the target and rounds up, so a rising score gains at
			// least 1 per frame: 0 toward 100 shows 20, 36, 49 and so on.
			currentScore = Mathf.CeilToInt(Mathf.Lerp(currentScore, results.currentScore, 0.2f));
			txtTotalScore.text = currentScore.ToString();
			txtLevelCompleteScore.text = results.bonusLevelScore.ToString();
			txtScoreBoost.text = results.bonusScoreBoost.ToString();

			if (prev < currentScore) {
				if (!AudioController.IsPlaying("UI_SFX_ScoreTick")) {
					AudioController.Play("UI_SFX_ScoreTick");
				}
			}

			// Once finishTime has passed this fires every frame, since 0 is also in the past;
			// TryClose's closing flag makes the repeats do nothing.
			if (Time.fixedTime > finishTime) {
				finishTime = 0;
				TryClose();
			}

			// Runs once per Show. On a lost round the frame at index Lives is killed with its
			// death sound, unless Lives falls outside the three frames.
			if (wantsClose && Time.fixedTime > timeToClose) {
				wantsClose = false;
				if (!this.results.won) {
					if (lives.IsValidIndex(GameStateManager.Instance.Lives)) {
						var life = lives[GameStateManager.Instance.Lives];
						life.Kill();
						AudioController.Play(life.def.audio);
					}
				}
			}
		}

		/// <summary>
		/// Zeroes the counted score and allows another close.
		/// </summary>
		public void Restart() {
			currentScore = 0;
			closing = false;
		}

		Dictionary<string, object> GetStats() {
			return AddStats(new Dictionary<string, object>());
		}

		/// <summary>
		/// Dictionary.Add throws if props already holds any of these four keys.
		/// </summary>
		Dictionary<string, object> AddStats(Dictionary<string, object> props) {
			props.Add("minigame", MinigameManager.Instance.currentMinigame.def.name);
			props.Add("current_score", GameStateManager.Instance.Score);
			props.Add("lives_remaining", GameStateManager.Instance.Lives);
			props.Add("difficulty", GameStateManager.Instance.Difficulty);
			return props;
		}

		/// <summary>
		/// Sets closing first so repeated calls from Update do nothing. When the popup is shown,
		/// Close waits for its callback.
		/// </summary>
		void TryClose() {
			if (closing) {
				return;
			}
			closing = true;

			var shown = TryShowExtraLifePopup(confirmed => {
				Close();
			});

			if (!shown) {
				Close();
			}
		}

		/// <summary>
		/// Can also be called directly; it passes on the results given to the latest Show.
		/// </summary>
		public void Close() {
			if (hideOnClose) {
				gameObject.SetActive(false);
			}

			if (onClose != null) {
				onClose(results);
			}
		}

		/// <summary>
		/// Returns true only when the popup was queued. onComplete later gets true after a watched
		/// ad, or false on cancel or ad failure.
		/// </summary>
		private bool TryShowExtraLifePopup(Action<bool> onComplete) {
			if (MinigameManager.Instance.roundType == RoundType.QuickPlay ||
				MinigameManager.Instance.roundType == RoundType.Tournament) {
				return false;
			}

			if (GameStateManager.Instance == null) {
				return false;
			}

			if (GameAccessors.Instance == null || GameAccessors.Instance.PopupController == null) {
				return false;
			}

			// The offer is made only when no lives are left.
			if (GameStateManager.Instance.Lives != 0) {
				return false;
			}

			if (!AdManager.IsIncentivisedReady()) {
				return false;
			}

			var max = 1;
			// Allows one offer while NumExtraLifePopupsShown is below 1. The count rises as soon
			// as the popup is queued, whatever the player then chooses.
			if (GameStateManager.Instance.NumExtraLifePopupsShown >= max) {
				return false;
			}

			GameStateManager.Instance.NumExtraLifePopupsShown++;

			string message;
			string button;
			
			bool isQuickPlay = MinigameManager.Instance.roundType == RoundType.QuickPlay;
			
			if (isQuickPlay) {
				message = "quick_play_continue_msg";
				button = "quick_play_ok_button";
			} else {
				message = "Do you want to watch an ad for an extra life?";
				button = "SURE";
			}
			var info = new PopupMessageBase.PopupInfo(string.Empty, watchAdPopupImagePrefab, message, button, PopupWindowContainer.PopupIDs.ExtraLife, null, null);
			info.confirmCallback = delegate {
            	AdManager.ShowIncentivized("ExtraLifePopup", delegate {
					// Grants the life before onComplete closes the screen, then reports the popup
					// to game observers.
					GameStateManager.Instance.GiveReward("extra_life");
					onComplete(true);
					Observers.game.Dispatch(new GameObserver.ExtraLifePopup() {
						roundParams = MinigameManager.Instance.roundParams
					});
				}, delegate {
					// Rewarded Video Ad has failed
					onComplete(false);
				});
			};
			info.cancelCallback = delegate {
				onComplete(false);
			};
			GameAccessors.Instance.PopupController.PopupOrQueue(info);
			return true;
		}
	}
}
