/*
 * Runs the game's top-level flow as a persistent singleton that maps each game state to a scene
 * and then drives the matching screens. Scene changes go one of two ways. A direct load calls
 * StateChangeLogic once the active scene changes. A seamless travel loads a transition scene
 * first, adds the destination scene on top, and then unloads the transition scene. In both cases
 * StateChangeLogic shows or hides the interstitial, faster and game-over screens for the current
 * state. The screens' finish callbacks feed back into SetGameState, which forms the loop from
 * minigame to interstitial to either the faster screen or the next minigame and finally to game
 * over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using BELMEZA.Minigame;


/// <summary>
/// Tracks one seamless travel through its states in order: loading the transition scene, then
/// loading the destination additively, then unloading the transition scene. UpdateLoading must be
/// called every frame while the request is alive, or the destination is never loaded.
/// </summary>
public class SeamlessTravelRequest
{
	//! This delegate is triggered once the seamless travel destination scene has loaded, but BEFORE the transition scene has been removed
	public LoadingDelegate FinishedLoadingDest;
	//! This delegate is triggered once the seamless travel has fully completed
	public LoadingDelegate TravelFinished;

	public string Destination { get; private set; }
	public bool FinishedLoading { get { return LoadingState == SeamlessRequestState.LoadedDestination; } }
	public SeamlessRequestState LoadingState { get; private set; }
	public Scene LoadedScene { get; private set; }

	/// <summary>
	/// Name of the scene shown during the load; it is loaded in single mode, so it replaces every
	/// open scene.
	/// </summary>
	private string transitionScene = string.Empty;

	/// <summary>
	/// When true, the transition scene is dropped as soon as the destination is ready. When false,
	/// TransitionToDestination must be called from elsewhere to finish the travel.
	/// </summary>
	private bool tranitionImmediately = false;

	public enum SeamlessRequestState {
		LoadingTransition,
		LoadedTransition,
		LoadingDestination,
		LoadedDestination,
		Finalizing,		// And done loading
	}

	public delegate void LoadingDelegate (SeamlessTravelRequest _request);

	public SeamlessTravelRequest(string _transition, string _destination, bool _transitionImmediately = false) {
		Destination = _destination;
		LoadingState = SeamlessRequestState.LoadingTransition;

		transitionScene = _transition;
		tranitionImmediately = _transitionImmediately;
	}

	public void Start() {
		SceneManager.sceneLoaded += SceneLoaded;
		SceneManager.LoadScene(transitionScene);
		if(AudioController.DoesInstanceExist()) {
			AudioController.StopAll();
		}
	}

	/// <summary>
	/// Seconds of Time.fixedTime that must pass after each load before the next step runs. With the
	/// default of 0.4, a transition scene loaded at 10.0 starts the destination load on the first
	/// update after 10.4.
	/// </summary>
	private float loadDelay = 0.4f;
	private float timeLoadedTransition = 0;
	private float timeLoadedDestination = 0;
	private bool loadedDestination = false;
	/// <summary>
	/// Called each frame by GameStateManager.Update. The first check starts the destination load
	/// once the delay has passed. The second check finishes an immediate transition one delay after
	/// the destination has arrived.
	/// </summary>
	public void UpdateLoading() {
		if (LoadingState == SeamlessRequestState.LoadedTransition && Time.fixedTime > timeLoadedTransition + loadDelay) {
			LoadDestination();
		}
		if(loadedDestination && Time.fixedTime > timeLoadedDestination + loadDelay) {
			loadedDestination = false;
			if(tranitionImmediately) {
				TransitionToDestination();
			}
		}
	}

	/// <summary>
	/// The handler removes itself on every call, and each load step adds it again. This way each
	/// subscription handles exactly one sceneLoaded event.
	/// </summary>
	private void SceneLoaded(Scene _scene, LoadSceneMode _mode) {
		SceneManager.sceneLoaded -= SceneLoaded;
		if (_scene.name == transitionScene) {
			timeLoadedTransition = Time.fixedTime;
			LoadingState = SeamlessRequestState.LoadedTransition;
			// Runs while only the transition scene is open, so assets from the scene that was just
			// replaced can be released.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

		}
		else if (_scene.name == Destination) {
			timeLoadedDestination = Time.fixedTime;
			loadedDestination = true;
			LoadingState = SeamlessRequestState.LoadedDestination;
			// FinishedLoadingDest fires while the transition scene is still loaded, before any
			// unloading starts.
			if (FinishedLoadingDest != null) FinishedLoadingDest( this );
		}
	}

	/// <summary>
	/// The guard on LoadingDestination stops a second additive load if this is called again while
	/// the first load is still in progress.
	/// </summary>
	public void LoadDestination() {

		if (LoadingState == SeamlessRequestState.LoadingDestination)
			return;

		LoadingState = SeamlessRequestState.LoadingDestination;
		SceneManager.sceneLoaded += SceneLoaded;
		SceneManager.LoadScene(Destination, LoadSceneMode.Additive);

		// LoadScene finishes on the next frame, so at this point FinishedLoading is still false
		// and this call returns early. The effective transition is triggered by UpdateLoading
		// after the destination has loaded.
		if(tranitionImmediately) {
			TransitionToDestination();
		}
	}

	/// <summary>
	/// Does nothing until the destination has loaded, and warns on a repeat call. It makes the
	/// destination the active scene before unloading the transition scene, so the remaining scene
	/// becomes the active one.
	/// </summary>
	public void TransitionToDestination() {

		if (FinishedLoading == false) 
			return;

		if (LoadingState == SeamlessRequestState.Finalizing) {
			Debug.LogWarning("TransitionToDestination called while already running. This will early exit.");
			return;
		}

		LoadingState = SeamlessRequestState.Finalizing;

		SceneManager.SetActiveScene(SceneManager.GetSceneByName(Destination));
		SceneManager.sceneUnloaded +=SceneUnloaded;
		SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(transitionScene));
	}

	private void SceneUnloaded(Scene _scene) {
		if (_scene.name == transitionScene) {
			SceneManager.sceneUnloaded -=SceneUnloaded;
			TransitionComplete();
		}
	}

	/// <summary>
	/// The EventSystem that belonged to the transition scene is gone, so EventSystem.current is
	/// pointed at one that still exists.
	/// </summary>
	private void TransitionComplete() {
		if (TravelFinished != null) TravelFinished( this );

		EventSystem.current = GameObject.FindObjectOfType<EventSystem>();
	}
}

/// <summary>
/// Owns the lives, score, multiplier and difficulty for the current run, and is the only place that
/// sets GameState.
/// </summary>
public class GameStateManager : MonoBehaviour
{
	public static bool AudioMuted = false;
	public int NumExtraLifePopupsShown;
	public int NumExtraLives;
	public bool _paused;
	MinigameRoundResults endRoundResults;

	public MinigameWheelOfMisfortune.WOMPrizes LastWOMPrize { get; set; }

	public static GameStateManager Instance	{ get; private set; }
	public GameState GameState { get; private set; }
	public int Lives { get; private set; }
	public int Score { get; private set; }
	public int SafetyBonus { get; private set; }
	public int SafetyDifficulty { get; private set; }
	public float ScoreMultiplier { get; private set; }
	public float Difficulty { get; private set; }
	public GameGlobals GameGlobals { get; private set; }
	public float DifficultyPerFaster { get; private set; }
	public int GamesBetweenFaster { get; private set; }
	public int GamesBetweenFasterDOTD { get; private set; }
	public int GamesBetweenFasterQuickPlay { get; private set; }

	public delegate void OnGameStateChanged();
	/// <summary>
	/// Holds the callback passed to the latest SetGameState call. It stays stored until the next
	/// SetGameState call, so every StateChangeLogic run invokes it again.
	/// </summary>
	OnGameStateChanged onStateChanged;

	public bool paused {
		get {
			if( _paused )
				return true;
			return false;
		}
		private set {
			_paused = value;
		}
	}

	// Loading Settings
	public SeamlessTravelRequest TravelRequest { get; private set; }

	public OverworldTrain.SavedTrainData SavedTrainData { get; set; }

	/// <summary>
	/// The first instance becomes Instance, survives scene loads and runs Init. Any later copy,
	/// such as one placed in another scene, destroys itself.
	/// </summary>
	private void Awake() {

		if (Instance == null) {
			Instance = this;
			GameObject.DontDestroyOnLoad( gameObject );
			Init();
		}
		else if (Instance != this) {
			GameObject.Destroy( gameObject );
		}
	}

	private int lastDayPledged;
	public bool pledgedToday = true;
	/// <summary>
	/// DayOfYear runs from 1 to 366, so the stored default of 0 never matches. On a fresh save, or
	/// on the first frame of a new day, pledgedToday is cleared and the new day is saved.
	/// </summary>
	private void Update() {

		// Check if we need to pledge again
		var dayThisCheck = DateTime.Now.DayOfYear;
		if(dayThisCheck != lastDayPledged) {
			lastDayPledged = dayThisCheck;
			pledgedToday = false;
			SaveState.Save( "lastDayPledged", lastDayPledged );
			SaveState.Flush();
		}

		// Seamless loading
		if (TravelRequest != null) {
			TravelRequest.UpdateLoading();
		}
	}

	private void Init() {

		// Loads the stored pledge day before anything else, so the first Update compares against
		// the saved value.
		lastDayPledged = SaveState.GetInt( "lastDayPledged", 0 );
		pledgedToday = DateTime.Now.DayOfYear == lastDayPledged;

		Application.targetFrameRate = 60;

		PushNotifs.Init();

		GameGlobals = Resources.Load<GameGlobals>( "GameGlobals" );

		ResetStats();
		MetaSystem.Load();

		DifficultyPerFaster = 1.0f;
		GamesBetweenFaster = 3;
		GamesBetweenFasterDOTD = 2;
		GamesBetweenFasterQuickPlay = 2;

		ResetAudioMutedToDefault();

		bool hasUnlockables = Unlockables.Instance != null;
		Unlockables.achievements.Init();

		// Every round start sends an analytics event named
		// "Round:<roundType>:<minigameType>:Start", with the current ScoreMultiplier as its value.
		Observers.game.Listen<GameObserver.MinigameRoundStarted>(this, (ev) => {
			BELMEZA.Minigame.RoundStartParams startParams = ev.startParams;

			//! ANALYTICS
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add( "type", startParams.minigameType.ToString() );
			properties.Add( "round_type", startParams.roundType.ToString() );
			properties.Add( "score_multiplier", ScoreMultiplier );
			properties.Add( "difficulty", Difficulty );
			properties.Add( "safety_bonus", SafetyBonus );
			AnalyticsManager.SendGameAnalyticEvent( "Round:" + startParams.roundType + ":" + startParams.minigameType + ":Start", ScoreMultiplier );
		});

		AdManager.Init();
		AnalyticsManager.Init();
	}

	private void Start() {
		FigureOutStateDebug();
		global::Observers.game.Dispatch<GameObserver.GameInitialised>();
	}

	public static bool IsInOverworldScene() {
		if (Instance == null)
			return false;

		return (Instance.GameState == GameState.Overworld);
	}

	/// <summary>
	/// Returns without doing anything if the requested state is already current. GameState is set
	/// before any scene load, so StateChangeLogic sees the new state after the load. Interstitial,
	/// InMinigame, Faster and GameOver all share the "Game" scene, so switching among them skips
	/// loading and runs StateChangeLogic right away.
	/// </summary>
	public void SetGameState( GameState gameState, bool _seamless = false, bool _requirePledge = true, OnGameStateChanged onChange = null ) {
		if (GameState == gameState)
			return;

		GameState = gameState;
		onStateChanged = onChange;

		var currentScene = SceneManager.GetActiveScene().name;
		string sceneName = string.Empty;

		switch (GameState) {
			case GameState.Intro:
				sceneName = "Intro";
				AudioController.Play( "Music_Title" );
				break;
			case GameState.Overworld:
				sceneName = "Overworld";
				AudioController.Stop( "Music_Title" );
				break;
			case GameState.Interstitial:
				sceneName = "Game";
				break;
			case GameState.InMinigame:
				sceneName = "Game";
				break;
			case GameState.Faster:
				sceneName = "Game";
				break;
			case GameState.GameOver:
				sceneName = "Game";
				break;
			case GameState.Shop:
				sceneName = "Shop";
				break;
			default:
				throw new UnityException( "Unhandled GameState " + GameState );
		}

		// Attempt to switch the scene first before attempting any game state logic
		if (currentScene != sceneName) {

			// Are we attempting to seamless travel?
			if (_seamless) {
				// Without today's pledge, the pledge scene becomes the transition scene and waits
				// for an outside call to finish. Otherwise the loading scene is used and drops
				// away by itself.
				if (_requirePledge && !pledgedToday)
					SeamlessTravelTo( sceneName, GameGlobals.PledgeScene );
				else
					SeamlessTravelTo( sceneName, GameGlobals.LoadingScene, true );
			}
			else {
				SwitchScene( sceneName );
			}
		}
		else {
			StateChangeLogic();
		}
	}

	/// <summary>
	/// Returns false if the scene is already active. Otherwise it subscribes a one-shot
	/// activeSceneChanged handler before loading, so StateChangeLogic runs once the new scene is
	/// active.
	/// </summary>
	bool SwitchScene( string newScene ) {
		var currentScene = SceneManager.GetActiveScene().name;
		if (currentScene == newScene)
			return false;
		
		SceneManager.activeSceneChanged += OnSceneChanged;
		SceneManager.LoadScene( newScene );
		System.GC.Collect();

		ResetAudioMutedToDefault();

		return true;
	}

	void OnSceneChanged( Scene oldScene, Scene newScene ) {
		StateChangeLogic();

		SceneManager.activeSceneChanged -= OnSceneChanged;
	}

	/// <summary>
	/// Any previous request is dropped first. If the target scene is already active, the method
	/// returns null, and TravelRequest is left null as well.
	/// </summary>
	SeamlessTravelRequest SeamlessTravelTo( string _scene, string _transitionScene, bool _transitionImmediately = false ) {
		TravelRequest = null;

		if (_scene == SceneManager.GetActiveScene().name)
			return null;

		TravelRequest = new SeamlessTravelRequest( _transitionScene, _scene, _transitionImmediately );
		TravelRequest.FinishedLoadingDest += DestinationLoaded;
		TravelRequest.TravelFinished += FinishedTravel;
		TravelRequest.Start();
		return TravelRequest;
	}

	/// <summary>
	/// Screen setup runs as soon as the destination exists, while the transition scene is still
	/// covering it.
	/// </summary>
	void DestinationLoaded( SeamlessTravelRequest _request ) {
		StateChangeLogic();

		ResetAudioMutedToDefault();
	}

	/// <summary>
	/// Clearing TravelRequest stops GameStateManager.Update from calling UpdateLoading.
	/// </summary>
	void FinishedTravel( SeamlessTravelRequest _request ) {
		// update the current minigame after scene transition
		// show it
		if(GameState == GameState.InMinigame) {
			MinigameManager.Instance.Show();
		}

		ResetAudioMutedToDefault();
		TravelRequest = null;
	}

	/// <summary>
	/// Puts lives, score and difficulty back to the GameGlobals values and sets the multiplier to
	/// 1. If GameGlobals has not been loaded yet, it loads it first, so the method is safe to call
	/// before Init has finished with it.
	/// </summary>
	void ResetStats() {

		if (GameGlobals == null)
			GameGlobals = Resources.Load<GameGlobals>( "GameGlobals" );
		
		Lives = GameGlobals.Lives;
		Score = GameGlobals.Score;
		ScoreMultiplier = 1.0f;
		Difficulty = GameGlobals.Difficulty;
		endRoundResults = null;
		NumExtraLifePopupsShown = 0;
		NumExtraLives = 0;
		GameAccessors.Restart();
	}

	/// <summary>
	/// Blends between minVal and maxVal using the square root of a quarter of the difficulty. At
	/// difficulty 0 the result is minVal. At difficulty 1 the weight is 0.5, giving the midpoint.
	/// At difficulty 4 the result is maxVal, and anything above 4 goes past maxVal.
	/// </summary>
	public static float ScaleDifficulty( float minVal, float maxVal, float _difficulty ) {
		float iDifficulty = Mathf.Pow( _difficulty * 0.25f, 0.5f );
		return minVal * (1.0f - iDifficulty) + maxVal * iDifficulty;
	}

	void OnInterstitialFinished( MinigameResults results ) {
		// With no lives left, a lost DumbestOfTheDumb round outside kids mode goes to the wheel
		// minigame. Every other round goes straight to game over.
		if (Lives <= 0) {
			if (GameAccessors.Instance.GameInterstitial != null) {
				GameAccessors.Instance.GameInterstitial.gameObject.SetActive( false );
			}

			var isKidsMode = SaveState.GetBool( "isKidsMode" );
			if( isKidsMode == false && results.roundType == RoundType.DumbestOfTheDumb)
			{
				var womSet = new MinigameSet{
					minigames = Defs.minigames.GetMinigames( MinigameType.WheelOfMisfortune )
				};
				MinigameManager.Instance.SetMinigameSet(womSet);
				MinigameManager.Instance.minigameType = MinigameType.WheelOfMisfortune;
				ShowNextMinigame();
			} else {
				GameOver();
			}
			return;
		}

		int modulo;
		switch (results.roundType) {
			case RoundType.DumbestOfTheDumb:
				modulo = GamesBetweenFasterDOTD;
				break;
			case RoundType.QuickPlay:
				modulo = GamesBetweenFasterQuickPlay;
				break;
			default:
				modulo = GamesBetweenFaster;
				break;
		}

		// With GamesBetweenFaster at 3, rounds 3, 6 and 9 each add DifficultyPerFaster and show
		// the faster screen. All other rounds go straight to the next minigame.
		if (MinigameManager.Instance.NumMinigamesPlayed % modulo == 0) { // Faster!
			Difficulty += DifficultyPerFaster;
			SetGameState( GameState.Faster );
		}
		else {
			ShowNextMinigame();
		}
	}

	/// <summary>
	/// Reward strings that do not match any case are ignored.
	/// </summary>
	public void GiveReward( string _reward ) {
		switch (_reward) {
		case "quick_play_extra_life":
		case "extra_life":
			Lives += 3;
			NumExtraLives++;
			break;
		case "score_multiplier":
			ScoreMultiplier += 0.5f;
			break;
		case "token":
			Inventory.Currencies.Add( Inventory.CurrencyTypes.Tokens, 1 );
			Inventory.Save();
			break;
		}
	}

	/// <summary>
	/// The InMinigame state is only set inside the loaded callback, after MinigameManager has the
	/// next minigame ready.
	/// </summary>
	void ShowNextMinigame( BELMEZA.Minigame.MinigameManager.OnMinigameLoadedF onMinigameLoaded = null ) {
		MinigameManager.Instance.ShowWithNextMinigame( delegate(MinigameDef def, MiniGame minigame) {
			SetGameState( GameState.InMinigame );
			if (onMinigameLoaded != null)
				onMinigameLoaded( def, minigame );
		} );
	}

	public void QuickPlayKeepGoing() {
		ShowNextMinigame();
	}

	/// <summary>
	/// Results are saved in endRoundResults so that the GameOver case of StateChangeLogic can pass
	/// them to the results screen.
	/// </summary>
	void GameOver( MinigameRoundResults results = null ) {

		// If we're coming from an actual round ending, results will be null
		// If we're coming from the WOM, results will be initialized outside this method
		if (results == null)
			results = new MinigameRoundResults( this, MinigameManager.Instance );

		MinigameManager.Instance.OnEndRound( results );

		endRoundResults = results;

		SetGameState( GameState.GameOver );
	}

	void OnFasterFinished() {
		ShowNextMinigame();
	}

	public void OnMinigameFinished( MinigameResults results ) {

		//! Please check if this is the WOM minigame. If it is, we need to do nothing!
		if (results.minigameType == MinigameType.WheelOfMisfortune) {
			// Wheel results are handled by RewardWOMPrize, which calls EndMinigame directly.
			return;
		}

		// If the player has lives left, the next minigame starts loading during the interstitial.
		if (Lives > 0) {
			MinigameManager.Instance.TryLoadNextMinigameAsync();
		}

		SetGameState( GameState.Interstitial );

	}

	public void RewardWOMPrize( MinigameWheelOfMisfortune.WOMPrizes _prize ) {
		//! Regardless of what we have recieved, minigame is now finished
		//! Do not call OnMinigameFinished, it will play a DANG CINEMATIC WIN BAR
		MinigameManager.Instance.EndMinigame();
		// Runs the screen logic again for the current state, which hides the overlay screens once
		// the wheel has ended.
		StateChangeLogic();

		// result data
		var reward_info = new Dictionary<string, object>();
		reward_info.Add("reward", _prize.ToString());

		switch (_prize) {
			case MinigameWheelOfMisfortune.WOMPrizes.None:
				GameOver();
				break;

			case MinigameWheelOfMisfortune.WOMPrizes.Life:
				++Lives;

				// The wheel set and type are cleared so that the next minigame is not the wheel
				// again.
				MinigameManager.Instance.minigameType = MinigameType.None;
				MinigameManager.Instance.SetMinigameSet( null );
				ShowNextMinigame();

				break;
			
			case MinigameWheelOfMisfortune.WOMPrizes.Spin:
				// results, then next normal round

				var spinresults = new MinigameRoundResults( this, MinigameManager.Instance );
				// The finished run's results are saved and logged first. Then ResetStats starts a
				// fresh run on the same screen.
				spinresults.Save();
				spinresults.LogAnalytics();

				ResetStats();
				MinigameManager.Instance.minigameType = MinigameType.None;
				MinigameManager.Instance.SetMinigameSet( null );
				ShowNextMinigame();

				break;
			
			case MinigameWheelOfMisfortune.WOMPrizes.Tokens:
				Inventory.Currencies.Add( Inventory.CurrencyTypes.Tokens, 1 );
				Inventory.Save();
				GameOver(); // just show default results

				break;
			
			case MinigameWheelOfMisfortune.WOMPrizes.Character:

				MinigameRoundResults results = new MinigameRoundResults( this, MinigameManager.Instance );

				// Grab the next character to unlock
				var characterDef = Unlockables.character.GetNextScoreLocked();
				// If no character is left to unlock, the game-over results are shown without the
				// special character entry.
				if (characterDef != null) {
					results.AddUnlockedWOMCharacter( characterDef );

					reward_info.Add("reward_character", characterDef.type);
				}
				
				GameOver( results ); //! show results window, with special phrase
				break;


		}
	}

	public void RemoveLife() {
		--Lives;
	}

	public void GainLife() {
		++Lives;
	}

	public void SetStats( int lives, int score ) {
		Lives = lives;
		Score = score;
	}

	/// <summary>
	/// The multiplied score is rounded with Mathf.RoundToInt, which rounds halves to the even
	/// number. For example, 3 × 1.5 = 4.5 adds 4, and 5 × 1.5 = 7.5 adds 8.
	/// </summary>
	public void AddScore( int amount ) {
		Score += Mathf.RoundToInt( amount * ScoreMultiplier );
	}

	//*! Called after a scene was changed or we officially finish a load
	void StateChangeLogic() {
		// The Shop state has no case below, so only this callback runs for it.
		if(onStateChanged != null) {
			onStateChanged();
		}

		switch (GameState) {
			case GameState.Intro:
				break;
			case GameState.Overworld:
				ResetStats();
				break;
			case GameState.Interstitial:

				MinigameManager.Instance.gameObject.SetActive( false );
				GameAccessors.Instance.FasterScreen.gameObject.SetActive( false );
				// Shows the last round's results. OnInterstitialFinished then picks the next step
				// when the interstitial closes.
				GameAccessors.Instance.GameInterstitial.Show(
					MinigameManager.Instance.currentResults,
					OnInterstitialFinished, false
				);

				GameAccessors.Instance.GameOver.gameObject.SetActive( false );
				
				break;
			case GameState.InMinigame:
				GameAccessors.Instance.FasterScreen.gameObject.SetActive( false );
				GameAccessors.Instance.GameInterstitial.gameObject.SetActive( false );
				GameAccessors.Instance.GameOver.gameObject.SetActive( false );
				break;
			case GameState.Faster:
				MinigameManager.Instance.gameObject.SetActive( false );
				GameAccessors.Instance.GameInterstitial.gameObject.SetActive( false );

				GameAccessors.Instance.FasterScreen.Show( OnFasterFinished );

				GameAccessors.Instance.GameOver.gameObject.SetActive( false );

				break;
			case GameState.GameOver:
				MinigameManager.Instance.gameObject.SetActive( false );
				GameAccessors.Instance.GameInterstitial.gameObject.SetActive( false );
				GameAccessors.Instance.FasterScreen.gameObject.SetActive( false );

				// The results screen's two buttons lead to PlayAgain and ReturnToOverworld.
				GameAccessors.Instance.GameOver.Show( endRoundResults, PlayAgain, ReturnToOverworld );
				break;
		}
	}

	/// <summary>
	/// The restart waits until the interstitial ad's callback runs.
	/// </summary>
	public void PlayAgain() {
		Action _PlayAgain = () => {
			if(AudioController.DoesInstanceExist()) {
				AudioController.StopAll( 0f );
			}
			RestartGame();
		};
		
		AdManager.ShowIntersitial( () => {
			_PlayAgain();
		});
	}

	/// <summary>
	/// When _hasExtraLives is true, the same bonus as the extra-life reward is added on top of the
	/// reset lives: 3 lives and one more NumExtraLives.
	/// </summary>
	public void RestartGame( bool _hasExtraLives = false ) {

		ResetStats();
		// Minigame wants to play again

		// If player had extra life from a past result, add it now
		if (_hasExtraLives) {
			Lives += 3;
			NumExtraLives++;
		}
		MinigameManager.Instance.RestartRound();
	}

	/// <summary>
	/// Travels seamlessly without asking for the pledge, so the loading scene is used as the
	/// transition.
	/// </summary>
	public void ReturnToOverworld() {
		SetGameState( GameState.Overworld, true, false );
	}

	/// <summary>
	/// Sets up the state from whichever scene the game was opened in. In "Game" it starts a round
	/// directly with the debug round and minigame types from GameGlobals, and leaves GameState
	/// unchanged.
	/// </summary>
	void FigureOutStateDebug() {
		var scene = SceneManager.GetActiveScene().name;

		if (scene == "Intro") {
			SetGameState( GameState.Intro );
		}
		else if (scene == "Game") {
			var roundStartParams = new BELMEZA.Minigame.RoundStartParams {
				roundType = GameGlobals.debugRoundType,
				minigameType = GameGlobals.debugMinigameType,
				onMinigameFinished = OnMinigameFinished
			};

			MinigameManager.Instance.StartRound( roundStartParams );
		}
		else if (scene == "Overworld") {
			SetGameState( GameState.Overworld );
		}
		else if (scene == "Shop") {
			SetGameState( GameState.Shop );
		}
		else {
			Debug.LogError( "Unhandled scene: " + scene + " in Game state manager. Game state will not be set correctly.");
		}
	}

	public void IncreaseSafetyBonus() {
		++SafetyDifficulty;
		// The integer Range excludes its upper bound, so each call adds between 40 and 64.
		SafetyBonus += UnityEngine.Random.Range( 40, 65 );
	}

	public void ResetSafetyBonus() {
		SafetyDifficulty = 0;
		SafetyBonus = 0;
	}

	/// <summary>
	/// The flag is updated even when no AudioController exists yet. That way
	/// ResetAudioMutedToDefault can apply the saved value once a scene provides one.
	/// </summary>
	public static void ToggleAudioMuted( bool _muted ) {
		AudioMuted = _muted;

		if(AudioController.Instance == null) {
			return;
		}

		AudioController.SetGlobalVolume( _muted ? 0 : 1 );
	}

	public static void ResetAudioMutedToDefault() {
		// The saved value 1 means muted. A missing key reads as 0, which means not muted.
		var muted = SaveState.GetInt( "AudioMuted", 0 ) == 1;
		ToggleAudioMuted( muted );
	}

	/// <summary>
	/// The saved default is only written when an AudioController exists.
	/// </summary>
	public static void SetDefaultAudioMuted( bool _muted ) {

		if(AudioController.DoesInstanceExist() == false) {
			Debug.LogError("Trying to toggle the global audio but no Audio Controller was found");
			return;
		}

		ToggleAudioMuted( _muted );
		SaveState.Save("AudioMuted", (_muted ? 1 : 0) );
		SaveState.Flush();
	}

	public static bool GetAudioMuted() {
		return AudioMuted;
	}

	bool pausedFromFocus;

	/// <summary>
	/// Sets the game paused state.
	/// </summary>
	/// <param name="_paused">If set to <c>true</c> paused.</param>
	/// <param name="_fromFocus">
	/// Pass true if the pause attempt came from OnApplicationFocus.
	/// We want to have more specific behaviour for this case.
	/// </param>
	public void SetPaused(bool _paused, bool _fromFocus = false ) {

		// Attempting to pause from application focus
		if( _fromFocus )
		{
			pausedFromFocus = _paused;

			// On pause from focus, pause the game screen
			if( _paused
				&& PanelManager.Instance != null
				&& PanelManager.Instance.IsScreenEnabled( PanelID.GameHUD )
				&& PanelManager.Instance.DoesScreenExist( PanelID.Pause )
				&& MinigameManager.Instance != null
				&& MinigameManager.Instance.currentMinigame != null )
			{
				// The pause screen only opens while the game HUD is showing and a minigame is
				// running.
				PanelManager.Instance.SwitchToScreen( PanelID.GameHUD, PanelID.Pause );
				paused = true;
			}

			// Always try to resume from focus, on the condition that we haven't
			// been paused by some other screen
			if( _paused == false && paused == true )
				return;
		}
		// Not from focus, set this right away
		else
			paused = _paused;

		// When focus returns and paused is still true, the method returns early before this point.
		// The game then stays frozen until the pause screen or another caller unpauses it.
		if (_paused) {
			Time.timeScale = 0.0f;
			AudioController.PauseAll( 0.2f );
		}
		else {
			Time.timeScale = 1.0f;
			AudioController.UnpauseAll( 0.2f );
		}

		if (MinigameManager.Instance != null) {
			MinigameManager.Instance.OnGamePaused( _paused );
		}
	}

	public void TogglePaused() {
		SetPaused( !paused );
	}

	/// <summary>
	/// Losing focus and the application being paused both use the focus path of SetPaused.
	/// </summary>
	void OnApplicationFocus( bool focus ) {
		SetPaused( !focus, true );
	}

	void OnApplicationPause( bool pause ) {
		SetPaused( pause, true );
	}
}
