/*
 * Fills a details screen from one tournament list entry and sends its button presses to
 * ValreVoManager. Init sets the texts, the prize list, the art and which of the manager's featured
 * and non-featured objects show. OnEnable sets the two button states, and Update refreshes the
 * countdown every frame. OnEnable can run before Init has stored a tournament; in that case the
 * Enter button is left enabled.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// A tournament's details screen: title, subtitle, time left, attempts and prizes, with Enter, Leaderboard and Back.
public class TournamentDetails : MonoBehaviour
{
	// Set by ValreVoManager before the screen is shown: the player has a match in this tournament to show.
	public bool enableLeaderboardButton;

	[SerializeField] private Text titleLabel;
	[SerializeField] private Text subtitleLabel;
	[SerializeField] private Text timeLeftLabel;
	[SerializeField] private Text attemptsLabel;
	[SerializeField] private Text prizesLabel;
	[SerializeField] private RawImage image;
	[SerializeField] private Button enterButton;
	[SerializeField] private Button leaderboardButton;

	private ValreVoManager manager;
	private ValreVoManager.GetTournamentListResponse_Tournament tournament;

	public void Init(ValreVoManager _manager, ValreVoManager.GetTournamentListResponse_Tournament _tournament)
	{
		manager = _manager;
		tournament = _tournament;

		titleLabel.text = LocManager.Instance.Get(tournament.title);
		subtitleLabel.text = string.IsNullOrEmpty(tournament.subtitle) ? string.Empty : LocManager.Instance.Get(tournament.subtitle);
		attemptsLabel.text = tournament.playerAttemptsPerMatch + " attempts, up to " + tournament.playersPerMatch + " players";

		var prizes = new StringBuilder();
		if (tournament.prizeBundles != null)
		{
			foreach (ValreVoManager.GetTournamentListResponse_PrizeBundle bundle in tournament.prizeBundles)
			{
				// Equal bounds show a single rank, and unequal ones show a range. For example,
				// rankFrom 1 and rankTo 1 give "#1", while rankFrom 2 and rankTo 5 give "#2-5".
				string ranks = bundle.rankFrom == bundle.rankTo ? "#" + bundle.rankFrom : "#" + bundle.rankFrom + "-" + bundle.rankTo;
				prizes.AppendLine(ranks + ": " + LocManager.Instance.Get(bundle.title));
			}
		}
		// TrimEnd drops the line break that AppendLine leaves after the last prize. With no
		// bundles the label is empty.
		prizesLabel.text = prizes.ToString().TrimEnd();

		// The title alone decides whether a tournament is featured. The result switches the two
		// manager lists in opposite ways and chooses the named featured image over the
		// tournament's own URL.
		bool featured = manager.IsFeaturedTournament(tournament.title);
		foreach (GameObject go in manager.enableWhenFeaturedEvent)
		{
			go.SetActive(featured);
		}
		foreach (GameObject go in manager.enableWhenNotFeaturedEvent)
		{
			go.SetActive(!featured);
		}
		if (featured)
		{
			manager.GetImageByName(image, manager.featuredTournamentImageName);
		}
		else if (!string.IsNullOrEmpty(tournament.imageUrl))
		{
			manager.GetImageFromURL(image, tournament.imageUrl);
		}
	}

	private void OnEnable()
	{
		ValreVoManager.SetAnimatedButtonState(leaderboardButton, enableLeaderboardButton);
		ValreVoManager.SetAnimatedButtonState(enterButton, tournament == null || tournament.canEnter);
	}

	private void Update()
	{
		if (tournament != null)
		{
			timeLeftLabel.text = ValreVoManager.FormatTimeLeft(tournament.GetEndDate());
		}
	}

	public void EnterPressed()
	{
		manager.PlayTournamentMatch();
	}

	public void LeaderboardPressed()
	{
		manager.ViewLeaderboard();
	}

	public void BackPressed()
	{
		manager.CloseTournamentDetails();
	}
}
