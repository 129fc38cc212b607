using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

// A leaderboard list on a billboard: Refresh loads the board's scores, the next Update lays out one row per score
// ("rank. user score", the local player's own row kept when forcePlayer) and blank rows up to the minimum count.
public class LeaderboardUI
{
	private readonly RectTransform parent, itemPrefab, playerItemPrefab;
	private readonly List<RectTransform> rows = new List<RectTransform>();
	private int minItems;
	private IScore[] loaded;
	private IScore player;

	public LeaderboardUI(RectTransform _parent, RectTransform _itemPrefab, RectTransform _playerItemPrefab = null)
	{
		parent = _parent;
		itemPrefab = _itemPrefab;
		playerItemPrefab = _playerItemPrefab != null ? _playerItemPrefab : _itemPrefab;
	}

	public void SetMinItems(int count)
	{
		minItems = count;
	}

	public void Refresh(ILeaderboard board, bool forcePlayer)
	{
		board.LoadScores(success =>
		{
			loaded = success ? board.scores : new IScore[0];
			player = forcePlayer ? board.localUserScore : null;
		});
	}

	public void Update(float dt)
	{
		if (loaded == null)
			return;
		Destroy();
		var scores = new List<IScore>(loaded);
		if (player != null && !scores.Exists(s => s.userID == player.userID))
			scores.Add(player);
		for (int i = 0; i < Mathf.Max(scores.Count, minItems); i++)
		{
			IScore score = i < scores.Count ? scores[i] : null;
			RectTransform row = Object.Instantiate(score != null && score == player ? playerItemPrefab : itemPrefab, parent);
			row.GetComponentInChildren<Text>().text = score == null ? "-" : score.rank + ". " + score.userID + " " + score.value;
			rows.Add(row);
		}
		loaded = null;
	}

	public void Destroy()
	{
		foreach (RectTransform row in rows)
			if (row != null)
				Object.Destroy(row.gameObject);
		rows.Clear();
	}
}
