/*
 * Binds one tournament entry to a list row. Init fills the title, subtitle, featured marker and
 * image using ValreVoManager. The row keeps the tournament so that OnClicked can hand it back
 * through TournamentSelected.
 */
using UnityEngine;
using UnityEngine.UI;

// One live tournament in the events browser: its title, subtitle and time left; a click opens its details.
public class TournamentListItem : MonoBehaviour
{
	[SerializeField] private Text titleLabel;
	[SerializeField] private Text subtitleLabel;
	[SerializeField] private Text timeLeftLabel;
	[SerializeField] private GameObject featuredMarker;
	[SerializeField] private RawImage image;

	private ValreVoManager manager;
	private ValreVoManager.GetTournamentListResponse_Tournament tournament;

	public void Init(ValreVoManager _manager, ValreVoManager.GetTournamentListResponse_Tournament _tournament)
	{
		manager = _manager;
		tournament = _tournament;
		titleLabel.text = LocManager.Instance.Get(tournament.title);
		subtitleLabel.text = string.IsNullOrEmpty(tournament.subtitle) ? string.Empty : LocManager.Instance.Get(tournament.subtitle);
		featuredMarker.SetActive(manager.IsFeaturedTournament(tournament.title));
		if (!string.IsNullOrEmpty(tournament.imageUrl))
		{
			manager.GetImageFromURL(image, tournament.imageUrl);
		}
		// Calling Update here fills the time-left label at once instead of at the next frame.
		// After that, Update refreshes it every frame.
		Update();
	}

	private void Update()
	{
		if (tournament != null)
		{
			timeLeftLabel.text = ValreVoManager.FormatTimeLeft(tournament.GetEndDate());
		}
	}

	// The item's button
	public void OnClicked()
	{
		manager.TournamentSelected(tournament);
	}
}
