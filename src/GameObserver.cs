/*
 * Event hub for game-wide events, each one a struct implementing IGameEvent. Dispatch passes
 * events on as IGameEvent, which boxes the struct, and listeners registered through Listen<T>
 * receive an unboxed copy, so field changes made in one callback are not seen by the others.
 */
using UnityEngine;
using BELMEZA.Minigame;


public class GameObserver : BaseObserver<IGameEvent>
{
	public struct ExtraLifePopup : IGameEvent
	{
		public RoundStartParams roundParams;
	}

	/// <summary>
	/// Fieldless events like this can be sent with Dispatch&lt;GameObserver.GameInitialised&gt;(),
	/// since structs satisfy the new() constraint.
	/// </summary>
	public struct GameInitialised : IGameEvent
	{
	}

	public struct VisitMall : IGameEvent
	{
	}

	public struct VisitVideos : IGameEvent
	{
	}

	public struct MapCharacterInteraction : IGameEvent
	{
		public CharacterDef def;
	}

	public struct MinigameComplete : IGameEvent
	{
		public MinigameResults results;
	}

	public struct MinigameRoundStarted : IGameEvent
	{
		public RoundStartParams startParams;
	}

	public struct MinigameStarted : IGameEvent
	{
		public RoundStartParams roundParams;
		public MiniGame minigame;
	}

	public struct NewRoundMinigameScore : IGameEvent
	{
		public int score;
		public int numStars;
		public int numStarsPrev;
		public RoundType roundType;
		public MinigameType minigameType;
		public StationType station;
	}

	public struct QuickPlayKeepGoing : IGameEvent
	{
		public RoundStartParams roundParams;
	}

	public struct RewardPopupBegin : IGameEvent
	{
		public Reward reward;
	}

	public struct RewardPopupComplete : IGameEvent
	{
		public Reward reward;
	}

	public struct RoundComplete : IGameEvent
	{
		public MinigameRoundResults results;
	}

	public struct SafetyPledge : IGameEvent
	{
		public bool confirmed;
	}

	public struct StationStarHighscore : IGameEvent
	{
		public StationType station;
		public int numStars;
		public int numStarsPrev;
	}

	public struct ToggleKidsMode : IGameEvent
	{
		public bool enabled;
	}
}
