/*
 * Asset holding minigame setup, balancing and debug values, created from the DumbWays/GameGlobals
 * create menu; the field initializers are the defaults for a new asset.
 */
using System;
using BELMEZA.Minigame;
using UnityEngine;



[CreateAssetMenu(fileName="Data", menuName="DumbWays/GameGlobals", order=1)]
public class GameGlobals : ScriptableObject
{
	[Header("Minigame Setup")]
	public string[] tournamentEvents;
	public bool debugHideUI;
	/// <summary>
	/// Range limits Difficulty to 0 through 10 in the Inspector slider only.
	/// </summary>
	[Header("Gameplay Balancing")]
	[Range(0f, 10f)]
	public float Difficulty;
	public int Score;
	[Header("Debugging")]
	public bool ShowIntro = true;
	public MinigameType debugMinigameType = MinigameType.Space;
	public RoundType debugRoundType = RoundType.Debug;
	public string debugGameId = "Extreme/Extreme_Anvil";
	public int Lives = 3;
	[Header("Loading")]
	public string LoadingScene = "Loading";
	public string PledgeScene = "Pledging";
}
