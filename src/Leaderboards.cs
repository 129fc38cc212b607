using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

// The game's online leaderboards, one per round type and world, on the platform's social API; signs in when created.
public class Leaderboards : MonoBehaviour
{
	public static Leaderboards instance;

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
