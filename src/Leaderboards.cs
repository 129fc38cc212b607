using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

// The game's online leaderboards, one per round type and world, on the platform's social API; signs in when created.
public class Leaderboards : MonoBehaviour
{
	public static Leaderboards instance;
	// Boards are fetched anew each time one is shown, so there are no kept scores to refresh or drop.
	public readonly Cache cache = new Cache();
	public class Cache { public void RefreshPersistentHighscores() { } public void Clear() { } }

	private void Awake()
	{
		instance = this;
		Social.localUser.Authenticate(success => Debug.Log("leaderboards signed in: " + success));
	}

	public bool IsSignedIn()
	{
		return Social.localUser.authenticated;
	}

	// Null while signed out.
	public ILeaderboard GetLeaderboard(RoundType roundType, MinigameType minigameType)
	{
		if (!IsSignedIn())
			return null;
		ILeaderboard board = Social.CreateLeaderboard();
		board.id = "leaderboard_" + roundType + "_" + minigameType;
		return board;
	}
}
