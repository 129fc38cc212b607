using UnityEngine;
using UnityEngine.UI;

// One row of a tournament leaderboard: rank, player name and score; the player's own rows are highlighted.
public class LeaderboardListItem : MonoBehaviour
{
	[SerializeField] private Text rankLabel;
	[SerializeField] private Text nameLabel;
	[SerializeField] private Text scoreLabel;
	[SerializeField] private GameObject highlight;

	public void Init(ValreVoManager.GetMatchLeaderboardResponse_LeaderboardItem _item, bool _highlight)
	{
		rankLabel.text = _item.rank.ToString();
		nameLabel.text = _item.playerName;
		scoreLabel.text = _item.score.ToString();
		highlight.SetActive(_highlight);
	}
}
