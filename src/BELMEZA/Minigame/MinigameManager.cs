/*
 * Runs a round's minigames one after another as a persistent singleton. RefreshMinigameList fills
 * a queue of MinigameDefs and minigameIndex marks the entry to play. LoadNextMinigame starts an
 * async Resources load of that prefab so it is ready early. StartNextMiniGame instantiates the
 * prefab, either at once or from a coroutine, and MinigameStartedLogic then advances the index and
 * preloads the next one. Each unpaused frame, Update drives RefreshMinigameState through intro,
 * pre-game delay, play, result, post-game delay and outro, and SetMinigameState fires the
 * registered listener callbacks. ForceEndCurrentMinigame removes the minigame, and Close hands the
 * results to the round's callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

namespace BELMEZA.Minigame
{
public class MinigameManager : GameStateObject
{
	/// <summary>
	/// Set in Awake; the Awake of a second manager throws.
	/// </summary>
	public static MinigameManager Instance = null;

	private DebugLogging logger = new DebugLogging( DebugLogging.DebugTypes.None);

    /// <summary>
    /// Defs for this round, in play order after any shuffle; emptied by ClearMinigameQueue and
    /// rebuilt by RefreshMinigameList.
    /// </summary>
    private List<MinigameDef> minigamesQueue;
    /// <summary>
    /// Index of the def to start next, not of the running one; MinigameStartedLogic raises it once
    /// a minigame has been instantiated.
    /// </summary>
    private int minigameIndex;
    /// <summary>
    /// ShouldRefreshMinigameList rebuilds the queue every 5 games played or once the index reaches
    /// 5, so no more than five entries of one shuffle are played.
    /// </summary>
    private const int kNumQueuedGames = 5;

	/// <summary>
	/// Pending async load for the def at minigameIndex; null when no load is in flight, which
	/// TryLoadNextMinigameAsync and WaitForMinigameToStart both test.
	/// </summary>
	private ResourceRequest nextMinigame = null;
	private string nextMinigameDir = string.Empty;

	//---------------------------
	public MinigameType minigameType { get; set; }
	public RoundType roundType { get; private set; }
	public RoundStartParams roundParams { get; private set; }
	private MinigameSet minigameSet;
    public MinigameOrder MinigameOrder { get; private set; }
    public MiniGame currentMinigame { get; private set; }
    /// <summary>
    /// Null once the queue is used up or empty; LoadNextMinigame and ShowWithNextMinigame treat
    /// null as nothing to play.
    /// </summary>
    public MinigameDef currentMinigameData
    {
        get
        {
            if (minigameIndex < minigamesQueue.Count)
                return minigamesQueue[minigameIndex];
            return null;
        }
    }
    /// <summary>
    /// Raised in ForceEndCurrentMinigame and cleared per round by OnStartRound; it drives the
    /// every-five refresh and the version decay weight.
    /// </summary>
    public int NumMinigamesPlayed { get; private set; }
    public int NumRoundsPlayedThisSession { get; private set; }
	public bool WasFinalGame { get; private set; }

	public string currentMinigameName { get; private set; }
	public string currentMinigameNameFull { get; private set; }
	public MinigameResults currentResults { get; private set; }
	public bool WasLastGameWon { get; private set; }

	private bool isCurrentPerma;

	//---------------------------
	private	float postGameTimeRemaining = 0;
	/// <summary>
	/// Loaded from the minigame's PreGameTime when its intro ends, then counted down once per
	/// frame.
	/// </summary>
	private float preGameTimeRemaining = 0;
	/// <summary>
	/// Counted in Update while a minigame exists and play is unpaused; reset by Restart and
	/// OnStartRound.
	/// </summary>
	private float timePlaying = 0;
	public float TimePlaying
	{
		get { return timePlaying; }
	}

	public MinigameStates State
	{
		get 
		{
			// With no minigame instance the state reads NoLoaded, which RefreshMinigameState
			// ignores.
			if (currentMinigame == null)
			{
				return MinigameStates.NoLoaded;
			}
			return currentMinigame.state; 
		}
	} 
	//---------------------------

	private void Awake()
	{
		// The manager survives scene loads, so a second copy placed in a later scene throws here.
		if (Instance != null)
		{
			throw new UnityException("Singleton instance already exists");
		}

		Instance = this;

		DontDestroyOnLoad(gameObject);
        minigamesQueue = new List<MinigameDef>();
        minigameIndex = 0;
		alwaysLoaded = new Dictionary<string, MiniGame>();
		// The callback lists must exist before any listener registers, because
		// RegisterStateToAction indexes the dictionary directly.
		SetupCallbacks();
    }

    /// <summary>
    /// Drops the reference to the running minigame without destroying it; SetMinigameTypes calls
    /// this before it rebuilds the queue.
    /// </summary>
    public override void Restart()
	{
        base.Restart();
		WasFinalGame = false;
		nextMinigame = null;
		currentMinigame = null;
		timePlaying = 0;
		UnloadPermas();
    }

	private void Update()
	{
        // While paused, neither the play timer nor the state machine advances.
        if (GameStateManager.Instance.paused)
			return;

		if (currentMinigame) 
		{
			timePlaying += Time.deltaTime;
			// The HUD bar follows the minigame's remaining-time ratio only while it is in play.
			if (HUDManager.instance != null && State == MinigameStates.InPlay)
			{
				HUDManager.instance.SetProgressBar(currentMinigame.GetTimeRemainingRatio());
			}
			// Called once per frame; any state change inside it re-enters through
			// SetMinigameState.
			RefreshMinigameState();
		}
	}

	/// <summary>
	/// For Separation
	/// </summary>
	public void OnStartRound()
	{
        timePlaying = 0;
		NumMinigamesPlayed = 0;
        // Only raised here; RefreshMinigameList reads it for the per-session version decay.
        NumRoundsPlayedThisSession++;
	}

	public delegate void OnMinigameLoadedF(MinigameDef def, MiniGame minigame);

	/// <summary>
	/// Begins a round: its minigames come from the round's world (or the mixed pool). The Safety and Debug rounds are
	/// played where they start; the others start once the Game scene shows this manager.
	/// </summary>
	public void StartRound(RoundStartParams startParams)
	{
		// The previous minigame ends first, with onFinished cleared so its results reach no
		// callback.
		EndMinigame();
		roundParams = startParams;
		roundType = startParams.roundType;
		minigameType = startParams.minigameType;
		minigameSet = null;
		currentResults = null;
		OnStartRound();
		// The queue is left empty, so ShouldRefreshMinigameList rebuilds it on the next Show from
		// the new round's settings.
		ClearMinigameQueue();
		Observers.game.Dispatch(new GameObserver.MinigameRoundStarted() { startParams = startParams });
		if (roundType == RoundType.Safety || roundType == RoundType.Debug)
			Show();
	}

	public void RestartRound()
	{
		StartRound(roundParams);
		// Otherwise the game state changes only after ShowWithNextMinigame has started the
		// minigame.
		if (currentMinigame) // the Safety and Debug rounds start at once
			GameStateManager.Instance.SetGameState(GameState.InMinigame);
		else
			ShowWithNextMinigame((def, minigame) => GameStateManager.Instance.SetGameState(GameState.InMinigame));
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		ShowWithNextMinigame(null);
	}

	public void ShowWithNextMinigame(OnMinigameLoadedF onLoaded)
	{
		gameObject.SetActive(true);
		// The round's callbacks are wrapped again on every show; a round without them gets null,
		// so Close and PauseExit skip them.
		onFinished = roundParams.onMinigameFinished == null ? null : new OnFinishedF(roundParams.onMinigameFinished);
		onPauseExit = roundParams.onPauseExit == null ? null : new OnPauseExitF(roundParams.onPauseExit);
		if (ShouldRefreshMinigameList())
			RefreshMinigameList();
		if (currentMinigameData == null) // nothing to play: LoadNextMinigame says so
		{
			LoadNextMinigame();
			return;
		}
		// Blocking start. The callback runs only after MinigameStartedLogic has moved the minigame
		// into ShowingIntro. If the prefab is missing, StartNextImmediately returns before the
		// callback, so onLoaded does not run.
		StartNextMiniGame(true, () => {
			Observers.game.Dispatch(new GameObserver.MinigameStarted() { roundParams = roundParams, minigame = currentMinigame });
			if (onLoaded != null)
				onLoaded(currentMinigame.def, currentMinigame);
		});
	}

	public void SetMinigameSet(MinigameSet set)
	{
		// Changing the set discards the queue, so the next refresh builds it from this set.
		minigameSet = set;
		ClearMinigameQueue();
	}

	public void ClearMinigameQueue()
	{
		minigamesQueue.Clear();
		minigameIndex = 0;
		// Any pending async load is dropped too, since it belonged to the old queue.
		nextMinigame = null;
	}

	public void TryLoadNextMinigameAsync()
	{
		if (nextMinigame != null) // already loading since the last minigame started
			return;
		if (ShouldRefreshMinigameList())
			RefreshMinigameList();
		LoadNextMinigame();
	}

	/// <summary>
	/// Ends the current minigame without reporting its results.
	/// </summary>
	public void EndMinigame()
	{
		// Cleared before the force end because ForceEndCurrentMinigame calls Close, which would
		// otherwise pass the results on.
		onFinished = null;
		if (currentMinigame)
			ForceEndCurrentMinigame();
	}

	public void OnEndRound(MinigameRoundResults results)
	{
		// Save records the highscore, stars and any unlocked character before the RoundComplete
		// event carries these results out.
		results.Save();
		results.LogAnalytics();
		Observers.game.Dispatch(new GameObserver.RoundComplete() { results = results });
		if (results.roundType == RoundType.Tournament)
			ValreVoManager.GameHasFinished(results.baseScore + results.safetyBonus);
		EndMinigame();
	}

	// Pause callback
	public delegate void OnPauseExitF();
	/// <summary>
	/// Run by PauseExit after the minigame has ended. ShowWithNextMinigame takes it from
	/// roundParams; Show(Action) and ShowWithEORResults clear it.
	/// </summary>
	public OnPauseExitF onPauseExit = null;

    /// <summary>
    /// Starts only the async load of the queue's current def; nothing is instantiated here.
    /// </summary>
    public override void Show(Action onFinished)
    {
        base.Show(onFinished);
		onPauseExit = null;
        LoadNextMinigame();
    }

    public delegate void OnFinishedF(MinigameResults results);
    /// <summary>
    /// Receives currentResults in Close and is then cleared, so it runs at most once for each time
    /// it is set.
    /// </summary>
    private OnFinishedF onFinished = null;
    public void ShowWithEORResults(OnFinishedF onFinished)
    {
        this.onFinished = onFinished;
		onPauseExit = null;
        Show(null);
    }

    public void PauseExit()
	{
		if (currentMinigame == null)
			return;

		// In Train the pause panel is closed and onFinished is kept, so Close still passes
		// currentResults on; the other branch clears it through EndMinigame first.
		if (minigameType == MinigameType.Train)
		{
			PanelManager.Instance.DisableScreen(PanelID.Pause);
			ForceEndCurrentMinigame();
		}
		else
			EndMinigame(); // the round is left: the minigame goes without results

		if (onPauseExit != null)
			onPauseExit();
	}

    public override void Close()
    {
        base.Close();

        // fixes retry state cutdown scene broken on 30fps games
        Application.targetFrameRate = 60;

		// Passes whatever MiniGameComplete last stored, which is null if no minigame of the round
		// has completed yet.
		if (onFinished != null)
        {
            onFinished(currentResults);
            onFinished = null;
        }

        PanelManager.Instance.DisableScreen(PanelID.GameHUD);
		LocNotifier.instance.RefreshAllLocalizedText();
	}

	public void RefreshMinigameState()
	{
		
		// Each case either waits on a timer or an intro/outro check, or moves on through
		// SetMinigameState, which calls back into this method.
		switch (State) 
		{
		case MinigameStates.NoLoaded:
			break;
		case MinigameStates.NotStarted:
		{
			// Subscribed once per instance; the minigame reports its win or loss through this
			// delegate.
			currentMinigame.OnMinigameFinishedDelegate += MiniGameComplete;
			SetMinigameState(MinigameStates.ShowingIntro);
			break;
		}
		case MinigameStates.ShowingIntro:
		{
			if(currentMinigame.IsIntroOver())
			 {
				// A PreGameTime of 0 lets PreGameDelay fall straight through to InPlay within the
				// same call.
				preGameTimeRemaining = currentMinigame.PreGameTime;
				SetMinigameState(MinigameStates.PreGameDelay);
			 }
			break;
		}
		case MinigameStates.PreGameDelay:
		{
			// The check comes before the decrement, so the delay ends on the frame after the timer
			// reaches zero or below.
			if (preGameTimeRemaining <= 0)
			{
				SetMinigameState(MinigameStates.InPlay);
			}
			else
			{
				preGameTimeRemaining -= Time.deltaTime;
			}
			break;
		}
		case MinigameStates.InPlay:
		{
            // Repeats Update's pause check, because SetMinigameState can also reach this method.
            if (GameStateManager.Instance.paused)
                break;

			// InPlay listeners act as per-frame update callbacks.
			TriggerCallbacks(MinigameStates.InPlay);
			// A win or loss reported during this call can move the state on through
			// MiniGameComplete.
			currentMinigame.UpdateGamePlay();

			if (State == MinigameStates.InPlay) // look ma, another state check
			{
				currentMinigame.PostUpdateGamePlay();
			}

			break;
		}
		//Forking the win/lose to better manage the minigame
		case MinigameStates.Success:
		{
			// Success and Fail last a single step: the post-game timer is loaded and the state
			// passes through PostGameDelayVictory or PostGameDelayDefeat to PostGameDelay.
			postGameTimeRemaining = currentMinigame.PostGameTime;			
			SetMinigameState(MinigameStates.PostGameDelayVictory);
			break;
		}
		case MinigameStates.Fail:
		{
			postGameTimeRemaining = currentMinigame.PostGameTime;
			SetMinigameState(MinigameStates.PostGameDelayDefeat);
			break;
		}
		case MinigameStates.PostGameDelay:
		{
			// Runs on every frame of the delay, including the frame on which it ends.
			currentMinigame.PostGameDelayUpdate();
			if (postGameTimeRemaining <= 0)
			{
                SetMinigameState(MinigameStates.ShowingOutro);
			}
			else
			{
				postGameTimeRemaining -= Time.deltaTime;
			}
			break;
		}
		case MinigameStates.ShowingOutro:
		{
			currentMinigame.OutroUpdate();
			if (currentMinigame.IsOutroOver())
			{
				// Ending the outro removes the minigame; ForceEndCurrentMinigame then calls Close,
				// which hands the results to onFinished.
				ForceEndCurrentMinigame();
			}
			break;
		}
		}
	}

	/// <summary>
    /// You have waited long enough; put on that show!
    /// </summary>
    public void ShowOutro()
    {
        // Skips any post-game delay still left; the outro listeners fire at once.
        postGameTimeRemaining = 0f;
        SetMinigameState(MinigameStates.ShowingOutro);
    }

	private void SetMinigameState(MinigameStates state)
	{
		// The minigame's own state is set before any callback runs, so listeners and the nested
		// RefreshMinigameState see the new state.
		currentMinigame.SetState(state);
		
		switch (state)
		{
		case MinigameStates.NoLoaded:
		{
			break;
		}
			
		case MinigameStates.Success:
		{ 
			// Train wins raise the safety bonus and Train losses reset it, before the Success or
			// Fail listeners run.
			if (minigameType == MinigameType.Train) // train
			{
				GameStateManager.Instance.IncreaseSafetyBonus();
			}
			TriggerCallbacks(state); 
			break;
		}
			
		case MinigameStates.Fail:
		{ 
			if (minigameType == MinigameType.Train)
			{
				GameStateManager.Instance.ResetSafetyBonus();
			}
			TriggerCallbacks(state);
		    break;
		}
		case MinigameStates.ShowingIntro:
		case MinigameStates.PreGameDelay:
		case MinigameStates.ShowingOutro:
		case MinigameStates.PostGameDelay:
		{ 
			TriggerCallbacks(state); 
			break;
		}
		case MinigameStates.PostGameDelayDefeat:
		{
			// Victory and defeat both end up in the shared PostGameDelay, so listeners get one
			// post-game event either way.
			SetMinigameState(MinigameStates.PostGameDelay);
			return; // that call has refreshed the state
		}
		case MinigameStates.PostGameDelayVictory:
		{
			SetMinigameState(MinigameStates.PostGameDelay);
			return;
		}
		case MinigameStates.InPlay:
		{			
			// Entering InPlay fires the Started listeners once; the InPlay listeners then run each
			// frame from RefreshMinigameState.
			TriggerCallbacks(MinigameStates.Started);
			break;				
		}
		}
		
		// Runs the new state's step at once. For example, Success here loads the timer and passes
		// on to PostGameDelay in the same call.
		RefreshMinigameState();
		
	}

    /// <summary>
    /// Used when a minigame finishes before the minigame manager did forcefully.
    /// </summary>
    /// <param name="_success">success</param>
    private void MiniGameComplete(bool _success)
    {
        if (!currentMinigame)
            throw new UnityException("Minigame Manager told that the minigame was finished but its not valid!");

        // A loss costs a life and a win scores; the Wheel of Misfortune and the safety game on the map do neither.
        if (currentMinigame.def.type != MinigameType.WheelOfMisfortune && roundType != RoundType.Safety)
        {
            // The score is rounded after the boost: a GetScore of 15 with a multiplier of 1.5
            // gives 22.5, which RoundToInt rounds to 22.
            if (_success)
                GameStateManager.Instance.AddScore(Mathf.RoundToInt(currentMinigame.GetScore() * currentMinigame.GetScoreBoostMultiplier()));
            else
                GameStateManager.Instance.RemoveLife();
        }

        // The state changes before WasLastGameWon is set, so the Success and Fail listeners still
        // see the previous game's value.
        if (_success)
        {
            SetMinigameState(MinigameStates.Success);
            WasLastGameWon = true;
        }
        else
        {
            SetMinigameState(MinigameStates.Fail);
            WasLastGameWon = false;
        }

        // Results are taken after scoring, so currentScore already includes this win's points.
        currentResults = new MinigameResults(_success, GameStateManager.Instance, this);
        currentResults.Save();
        currentResults.LogAnalytics();
        Observers.game.Dispatch(new GameObserver.MinigameComplete() { results = currentResults });
    }



    /// <summary>
    /// End the current minigame with no real regard to state
    /// </summary>
    public void ForceEndCurrentMinigame()
	{
		if (!currentMinigame)
		{ 
			logger.LogError("Minigame Manager told to Force End a minigame but its not running one!");
			return;
		}

        // Counts every ended minigame, finished or forced, toward the round total and the
        // every-five refresh.
        NumMinigamesPlayed++;

        if (isCurrentPerma)
            currentMinigame.gameObject.SetActive(false);
		else
   	 		GameObject.Destroy(currentMinigame.gameObject);
		currentMinigame = null;

		// Close runs onFinished and hides the HUD, so a caller that clears onFinished first ends
		// the minigame without reporting.
		Close();
	}

	public void SetMinigameTypes(MinigameType type, MinigameOrder order = MinigameOrder.Random)
	{
        // Restart drops the running minigame before the new type's queue is built.
        Restart();
        minigameType = type;
        MinigameOrder = order;

		RefreshMinigameList();
		LoadPermas();
	}

	private bool ShouldRefreshMinigameList()
    {
		// we're in quickplay
		if (NumMinigamesPlayed > 0 &&
			NumMinigamesPlayed % kNumQueuedGames == 0)
				return true;

		// the list is empty
        if (minigamesQueue.Count == 0)
            return true;

		// we've played all the queued games
		if (minigameIndex >= minigamesQueue.Count)
			return true;

		// minigameIndex grows by one per started game, so this catches the fifth start from a
		// longer queue.
		if (minigameIndex >= kNumQueuedGames)
            return true;

        return false;
    }

    public void RefreshMinigameList()
    {
        logger.Log("Refreshing minigame list...");
        if (minigamesQueue == null)
        {
            minigamesQueue = new List<MinigameDef>();
        }
        else
        {
            minigamesQueue.Clear();
        }
        minigameIndex = 0;

        // Source in order of priority: an explicit set, then the debug id, then every game for
        // DumbestOfTheDumb and QuickPlay, else the games of minigameType.
        if (minigameSet != null)
            minigamesQueue.AddRange(minigameSet.minigames);
        else if (roundType == RoundType.Debug)
        {
            MinigameDef debugGame = Defs.minigames.Get(GameStateManager.Instance.GameGlobals.debugGameId);
            if (debugGame != null) // an unknown id leaves nothing to play
                minigamesQueue.Add(debugGame);
        }
        else if (roundType == RoundType.DumbestOfTheDumb || roundType == RoundType.QuickPlay)
            minigamesQueue.AddRange(Defs.minigames.GetMinigames(MinigameType.None));
        else
            minigamesQueue.AddRange(Defs.minigames.GetMinigames(minigameType));

        // Sequential order keeps the source order without a shuffle.
        if (MinigameOrder.Random == MinigameOrder)
        {
            int numVersionDecayGames = Config.GetInt(Config.kNumMinigameVersionDecayGames);
            int numVersionDecayRounds = Config.GetInt(Config.kNumMinigameVersionDecayRounds);
            {
                //! We remove the latest minigame we played so the player won't play the same than he just did.
                if (minigamesQueue.Count > 1) {
                    // Drops the def just played, matched by id, unless it is the only entry; a
                    // one-entry queue can repeat it.
                    minigamesQueue = minigamesQueue.Where(val => val.id != currentMinigameNameFull).ToList();
                }
                // WeightedShuffle takes each def's weight from this function.
                Helpers.WeightedShuffle(minigamesQueue, data => {
                    float weight = data.weight;

                    float temporaryWeight = 0;
                    // Example for a Version_1_9_5 def of weight 10, with decay over 20 games and 4
                    // rounds, after 5 games in the session's second round: 40 × 0.75 × 0.5 gives a
                    // temporary weight of 15; adding 10 and the flat 40 gives 65. Defs of other
                    // versions keep their own weight.
                    switch (data.version) {
                        case ReleaseVersion.Version_1_9_5:
                            temporaryWeight = 40;
                            break;
                    }
                    
                    // A setting of 0 or less turns this decay off; Max holds the factor at 0 once
                    // the count reaches the setting.
                    if (numVersionDecayGames > 0) {
                        temporaryWeight *= Mathf.Max(1 - (float)NumMinigamesPlayed / (float)numVersionDecayGames, 0);
                    }
                    if (numVersionDecayRounds > 0) {
                        // OnStartRound raises this before the queue is built, so the first round
                        // already counts as 1.
                        int roundCount = Instance.NumRoundsPlayedThisSession;
                        temporaryWeight *= Mathf.Max(1 - (float)roundCount / (float)numVersionDecayRounds, 0);
                    }
                    weight += temporaryWeight;
                    
                    switch (data.version) {
                        case ReleaseVersion.Version_1_9_5:
                            weight += 40;
                            break;
                    }
                    
                    return weight;
                });
            }
        }
    }

    /// <summary>
    /// Returns display names for the world types; any other type throws.
    /// </summary>
    public static string GetMinigameName(MinigameType _type)
    {
        switch (_type)
        {
            case MinigameType.None: return "DEBUG";
            case MinigameType.Extreme: return "ADRENALAND";
            case MinigameType.Medieval: return "THE DUMBGEON";
            case MinigameType.Outdoors: return "CAMP CATASTROPHE";
            case MinigameType.Rio: return "RIO STADIDUMB";
            case MinigameType.Track: return "DUMB DOME";
            case MinigameType.Space: return "AREA FIFTYDUMB";
            case MinigameType.Train: return "SAFETY";
            case MinigameType.Water: return "DROWN TOWN";
            case MinigameType.Winter: return "FREEZERVILLE";
            default: throw new UnityException("Unhandled Minigame Type " + _type);
        }
    }
    #region Permas
    private Dictionary<string, MiniGame> alwaysLoaded;
    private void LoadPermas()
    {
    }

    private void UnloadPermas()
    {
    }
    #endregion

    /// <summary>
	/// Use this if something else decided to load a minigame and we don't need to use the manager to load a new one
	/// </summary>
	public void LoadNextMinigame()
    {
        // With no def left the load is skipped and nextMinigame is left unchanged.
        if (currentMinigameData == null)
        {
            Debug.Log("Unable to load next minigame, this could cause a soft lock!");
            return;
        }

        // The prefab path is "Minigames/" plus the def id; StartNextImmediately loads the same
        // path synchronously.
        nextMinigame = Resources.LoadAsync<GameObject>("Minigames/" + currentMinigameData.id);
		nextMinigameDir = currentMinigameData.id;
	}
		
	public void StartNextMiniGame(bool _blockTillLoaded = false, Action _onStarted = null)
	{
		if( _blockTillLoaded )
		{
			StartNextImmediately(_onStarted);
		}
		else
		{
			// The coroutine waits for the async load, so the minigame starts on a later frame.
			StartCoroutine(WaitForMinigameToStart(_onStarted));
		}
		// On the coroutine path this logs before the new name is set, so it shows the previous
		// game.
		logger.Log("Current Minigame: " + currentMinigameNameFull);
	}

	/// <summary>
	/// Coroutine for async minigame starting
	/// </summary>
	/// <returns>coroutine</returns>
	IEnumerator WaitForMinigameToStart( Action _onStarted = null )
	{
		//End the current minigame
		if (currentMinigame)
		{ 
			ForceEndCurrentMinigame();
		}

		// Loads now if nothing was preloaded; a request that is still null means the queue was
		// empty.
		if (nextMinigame == null)
		{
			LoadNextMinigame();
			if (nextMinigame == null)
			{
				Debug.LogError("Couldn't load the next minigame! This will cause a soft lock!");
				yield break;
			}
		}
		
		// Polls every 0.01 s until the async request finishes.
		var wait = new WaitForSeconds(0.01f);
		while (!nextMinigame.isDone)
		{
			yield return wait;
		}
		// The instance becomes a child of this manager, so it persists across scenes with it.
		GameObject nextPrefab = nextMinigame.asset as GameObject;
		GameObject next;
		next = GameObject.Instantiate(nextPrefab, transform);

		if (!next)
			yield break;

		next.SetActive(true);
		currentMinigame = next.GetComponent<MiniGame>();
		// The def must be read before MinigameStartedLogic raises minigameIndex, because
		// currentMinigameData then names the following game.
		currentMinigame.def = currentMinigameData;
		currentMinigame.Init(nextPrefab.name, currentMinigameData.type);

        currentMinigameName = nextPrefab.name;
		currentMinigameNameFull = currentMinigameData.id;

		MinigameStartedLogic();

		if (_onStarted != null)
			_onStarted();
	}

	/// <summary>
	/// Instantly start the next minigame
	/// </summary>
	private void StartNextImmediately(Action _onStarted)
	{
		//End the current minigame
		if (currentMinigame)
		{
			ForceEndCurrentMinigame();
		}

		//Ready the new game
		GameObject prefab = null;
		// Synchronous load that ignores any preloaded request; MinigameStartedLogic clears
		// nextMinigame afterwards.
		prefab = Resources.Load<GameObject>("Minigames/" + currentMinigameData.id);

		if ( prefab == null )
        {
            Debug.LogError("Cant instantiate a null object");
            return;
        }


		GameObject next = GameObject.Instantiate(prefab, transform);
		if (next)
		{
			next.SetActive(true);
			currentMinigame = next.GetComponent<MiniGame>();
			currentMinigame.def = currentMinigameData;
			currentMinigame.Init(prefab.name, currentMinigameData.type);

			currentMinigameName = prefab.name;
			currentMinigameNameFull = currentMinigameData.id;
		}
	
		MinigameStartedLogic();

		if (_onStarted != null)
			_onStarted();
	}

	/// <summary>
	/// Called when a minigame is started
	/// </summary>
	private void MinigameStartedLogic()
	{
        if (currentMinigameData != null)
        {
            int frameRate = currentMinigameData.frameRate;
            // A def frame rate of 0 or less falls back to 60; Close restores 60 when the minigame
            // ends.
            Application.targetFrameRate = (frameRate > 0 ? frameRate : 60);
        }
        else
        {
            Application.targetFrameRate = 60;
        }

        // The index moves past the def just started, so currentMinigameData now names the game to
        // preload.
        minigameIndex++;
        // Starts the state machine: NotStarted subscribes to the minigame's finish event and goes
        // straight on into ShowingIntro.
        SetMinigameState(MinigameStates.NotStarted);
        PanelManager.Instance.EnableScreen(PanelID.GameHUD);

        // Cleared before LoadNextMinigame sets a new request; assets the previous minigame no
        // longer uses are freed next.
        nextMinigame = null;
		Resources.UnloadUnusedAssets();

        if (ShouldRefreshMinigameList())
        {
            RefreshMinigameList();
        }

        LoadNextMinigame();
    }

	#region Callbacks
	/// <summary>
	/// Each non-null Action is added under its state; a listener registered twice has its callbacks
	/// run twice.
	/// </summary>
	public void RegisterEventListener(MinigameEventListener evtListener)
	{
		if (!evtListener)
		{
			return;
		}

		RegisterStateToAction(MinigameStates.ShowingIntro, evtListener.GetMinigameIntro());
		RegisterStateToAction(MinigameStates.PreGameDelay, evtListener.GetMinigamePreGame());
		RegisterStateToAction(MinigameStates.Started, evtListener.GetMinigameStarted());
		RegisterStateToAction(MinigameStates.InPlay, evtListener.GetMinigameUpdate());
		RegisterStateToAction(MinigameStates.PostGameDelay, evtListener.GetMinigamePostGame());
		RegisterStateToAction(MinigameStates.Success, evtListener.GetMinigameSuccess());
        RegisterStateToAction(MinigameStates.Fail, evtListener.GetMinigameFailed());
		RegisterStateToAction(MinigameStates.ShowingOutro, evtListener.GetMinigameOutro());

        RegisterStateToAction(MinigameStates.Paused, evtListener.GetPaused());
        RegisterStateToAction(MinigameStates.Unpaused, evtListener.GetUnpaused());
    }

	public void DeregisterEventListener(MinigameEventListener evtListener)
	{
		if (!evtListener)
		{
			return;
		}

		DeregisterStateToAction(MinigameStates.ShowingIntro, evtListener.GetMinigameIntro());
		DeregisterStateToAction(MinigameStates.PreGameDelay, evtListener.GetMinigamePreGame());
		DeregisterStateToAction(MinigameStates.Started, evtListener.GetMinigameStarted());
		DeregisterStateToAction(MinigameStates.InPlay, evtListener.GetMinigameUpdate());
		DeregisterStateToAction(MinigameStates.PostGameDelay, evtListener.GetMinigamePostGame());
		DeregisterStateToAction(MinigameStates.Success, evtListener.GetMinigameSuccess());
        DeregisterStateToAction(MinigameStates.Fail, evtListener.GetMinigameFailed());
		DeregisterStateToAction(MinigameStates.ShowingOutro, evtListener.GetMinigameOutro());

        DeregisterStateToAction(MinigameStates.Paused, evtListener.GetPaused());
        DeregisterStateToAction(MinigameStates.Unpaused, evtListener.GetUnpaused());
    }

	private void RegisterStateToAction(MinigameStates state, Action act)
	{
		if (act != null)
		{
			minigameCallbacks[state].Add(act);
		}
	}

	private void DeregisterStateToAction(MinigameStates state, Action act)
	{
		if (act != null)
		{
			// List.Remove drops only the first equal delegate.
			minigameCallbacks[state].Remove(act);
		}
	}

	/// <summary>
	/// One list per callback state; TriggerCallbacks skips states that have no list, such as
	/// NotStarted.
	/// </summary>
	private Dictionary<MinigameStates, List<Action>> minigameCallbacks;
	private void SetupCallbacks()
	{
		minigameCallbacks = new Dictionary<MinigameStates, List<Action>>();
		minigameCallbacks.Add(MinigameStates.ShowingIntro, new List<Action>());
		minigameCallbacks.Add(MinigameStates.PreGameDelay, new List<Action>());
		minigameCallbacks.Add(MinigameStates.InPlay, new List<Action>());
		minigameCallbacks.Add(MinigameStates.PostGameDelay, new List<Action>());
		minigameCallbacks.Add(MinigameStates.Success, new List<Action>());
		minigameCallbacks.Add(MinigameStates.Fail, new List<Action>());
		minigameCallbacks.Add(MinigameStates.ShowingOutro, new List<Action>());
		minigameCallbacks.Add(MinigameStates.Started, new List<Action>());
        minigameCallbacks.Add(MinigameStates.Paused, new List<Action>());
        minigameCallbacks.Add(MinigameStates.Unpaused, new List<Action>());
    }

    private void TriggerCallbacks(MinigameStates state)
	{
		if (minigameCallbacks.ContainsKey(state))
		{
			foreach (var callback in minigameCallbacks[state])
			{
				callback();
			}
		}
	}
    #endregion

    /// <summary>
    /// Pause and unpause only notify listeners; Update checks GameStateManager's paused flag by
    /// itself.
    /// </summary>
    public void OnGamePaused(bool _paused)
    {
        if (_paused)
            TriggerCallbacks(MinigameStates.Paused);
        else
            TriggerCallbacks(MinigameStates.Unpaused);
    }
}
}
