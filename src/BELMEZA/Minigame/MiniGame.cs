using BELMEZA.Utility;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// The base of every minigame. The MinigameManager drives it: Init, then SetState through the intro, the pre-game
	// delay, play (UpdateGamePlay and PostUpdateGamePlay each frame), the post-game delay and the outro (OutroUpdate
	// each frame). The intro and the outro end through AnimEventRelay events sent by the prefab's animations.
	public class MiniGame : MonoBehaviour
	{
		[SerializeField] protected ScaledFloat TotalGameTime = new ScaledFloat(5f, 3f, 1.5f);
		[SerializeField] protected GameObject[] successAnims = new GameObject[0];
		[SerializeField] protected GameObject[] failAnims = new GameObject[0];
		[SerializeField] private GameObject title;
		[SerializeField] private float defaultPreGameTime = 0.5f;
		[SerializeField] private float defaultPostGameTime = 1f;
		[SerializeField] private int defaultScore = 100;
		[SerializeField] private string backTrack = "Minigame_BackTrack";

		public delegate void OnMinigameFinishedF(bool success);
		public OnMinigameFinishedF OnMinigameFinishedDelegate;

		public MinigameStates state { get; private set; }
		public MinigameDef def { get; set; }
		public string MinigameName { get; private set; }
		public MinigameType MinigameType { get; private set; }
		public float PreGameTime { get; protected set; }
		public float PostGameTime { get; protected set; }
		protected float TimeSinceGameStarted { get; private set; }
		protected float miniGameTimeRemaining;
		protected bool bIsVictory;

		private bool finished;
		private bool introOver;
		private bool outroOver;
		private float timeAtStart;

		public void Init(string prefabName, MinigameType type)
		{
			MinigameName = prefabName;
			MinigameType = type;
			bIsVictory = finished = introOver = outroOver = false;
			TimeSinceGameStarted = timeAtStart = miniGameTimeRemaining = 0f;
			PreGameTime = defaultPreGameTime;
			PostGameTime = defaultPostGameTime;
			foreach (GameObject anim in successAnims)
				anim.SetActive(false);
			foreach (GameObject anim in failAnims)
				anim.SetActive(false);

			InitGame();
			BindUpNotifies();
		}

		public void SetState(MinigameStates newState)
		{
			state = newState;
			switch (newState)
			{
				case MinigameStates.ShowingIntro:
					if (GameStateManager.Instance.GameGlobals.ShowIntro)
						ShowIntro();
					else
						SetIntroOver();
					break;
				case MinigameStates.PreGameDelay:
					OnPreGameDelay();
					break;
				case MinigameStates.InPlay:
					StartGame();
					break;
				case MinigameStates.PostGameDelayVictory:
					OnPostGameDelay(true);
					break;
				case MinigameStates.PostGameDelayDefeat:
					OnPostGameDelay(false);
					break;
				case MinigameStates.ShowingOutro:
					if (bIsVictory)
						ShowOutroVictory();
					else
						ShowOutroDefeat();
					// A prefab without any relay has no outro animation to wait for.
					if (!HasRelay())
						outroOver = true;
					break;
			}
		}

		public bool IsIntroOver() => introOver;
		public bool IsOutroOver() => outroOver;
		protected void SetIntroOver() => introOver = true;

		// Only the clocks run here; the time-up result comes after the subclass's frame, in PostUpdateGamePlay.
		public virtual void UpdateGamePlay()
		{
			TimeSinceGameStarted += Time.deltaTime;
			miniGameTimeRemaining = Mathf.Max(0f, miniGameTimeRemaining - Time.deltaTime);
		}

		public virtual void PostUpdateGamePlay()
		{
			if (state == MinigameStates.InPlay && !finished && miniGameTimeRemaining <= 0f)
			{
				if (TimeUpWasGameWon())
					GameSucceeded();
				else
					GameFailed();
			}
		}

		public virtual void PostGameDelayUpdate() { }
		public virtual void OutroUpdate() { }

		// 1 until play starts, then falls to 0 as the time runs out.
		public float GetTimeRemainingRatio() => timeAtStart > 0f ? Mathf.Clamp01(miniGameTimeRemaining / timeAtStart) : 1f;

		protected virtual void Update() { }

		protected virtual void InitGame() { }

		protected virtual void StartGame()
		{
			// Scaled here, after InitGame, because subclasses may rewrite it there.
			TotalGameTime.UpdateScaling(GameStateManager.Instance.Difficulty);
			timeAtStart = miniGameTimeRemaining = GetGameTime();
			TimeSinceGameStarted = 0f;
		}

		public virtual float GetGameTime() => TotalGameTime.CurrentVal;
		protected virtual bool TimeUpWasGameWon() => false;

		protected virtual void GameSucceeded() => Finish(true);
		protected virtual void GameFailed() => Finish(false);

		// Ends the game once. Reports after the end, or outside the pre-game delay and play, are ignored. The manager
		// hears it last, since it may run the whole post-game chain at once.
		private void Finish(bool success)
		{
			if (finished || state != MinigameStates.PreGameDelay && state != MinigameStates.InPlay)
				return;
			finished = true;
			bIsVictory = success;
			HideTitle(true);
			OnGameComplete(success);
			if (OnMinigameFinishedDelegate != null)
				OnMinigameFinishedDelegate(success);
		}

		protected virtual void OnGameComplete(bool success) { }

		// Shows the title, whose animation ends the intro; without any relay in the prefab the intro is over at once.
		protected virtual void ShowIntro()
		{
			if (title)
			{
				title.SetActive(true);
				BindUpNotifies();
			}
			if (!HasRelay())
				SetIntroOver();
		}

		protected void HideTitle(bool immediate)
		{
			if (title)
				title.SetActive(false);
		}

		protected virtual void OnPreGameDelay() { }
		protected virtual void OnPostGameDelay(bool success) { }

		protected virtual void ShowOutroVictory() => ActivateOutro(successAnims, SelectVictoryAnim());
		protected virtual void ShowOutroDefeat() => ActivateOutro(failAnims, SelectDefeatAnim());
		protected virtual int SelectVictoryAnim() => 0;
		protected virtual int SelectDefeatAnim() => 0;

		private void ActivateOutro(GameObject[] anims, int index)
		{
			if (anims.IsValidIndex(index))
				anims[index].SetActive(true);
			BindUpNotifies();
		}

		// Hooks this game to the relays on active objects (a relay is ready once its object has been active).
		// Registering the same methods again is harmless: the relay keeps each callback once.
		protected void BindUpNotifies()
		{
			foreach (AnimEventRelay relay in GetComponentsInChildren<AnimEventRelay>())
			{
				relay.RegisterCallback(OnRelayIntroFinished, AnimationRelayEvents.IntroFinished);
				relay.RegisterCallback(OnRelayOutroFinished, AnimationRelayEvents.OutroFinished);
				relay.RegisterCallback(OnRelayShowOutro, AnimationRelayEvents.ShowOutro);
				relay.RegisterCallback(GameFailed, AnimationRelayEvents.GameFailed);
				relay.RegisterCallback(GameSucceeded, AnimationRelayEvents.GameSucceeded);
			}
		}

		private bool HasRelay() => GetComponentInChildren<AnimEventRelay>(true) != null;

		private void OnRelayIntroFinished() => introOver = true;
		private void OnRelayOutroFinished() => outroOver = true;

		// Cuts the post-game delay short.
		private void OnRelayShowOutro()
		{
			if (state == MinigameStates.PostGameDelay)
				MinigameManager.Instance.ShowOutro();
		}

		public virtual int GetDefaultScore() => defaultScore;

		// The default score, with a bonus for the time left when the game was won early.
		public virtual int GetScore() => bIsVictory ? Mathf.RoundToInt(GetDefaultScore() * (1f + GetTimeRemainingRatio())) : 0;

		public virtual float GetScoreBoostMultiplier() => 1f;

		protected void PlayGenericBackTrack() => AudioController.Play(backTrack);
		protected void StopGenericBackTrack() => AudioController.Stop(backTrack);
	}
}
