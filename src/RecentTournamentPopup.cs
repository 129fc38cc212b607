/*
 * Shows one finished match's outcome and passes the player's choice back to ValreVoManager. Init
 * stores the manager, tournament details, match id, prize bundle and awarded prize id, then fills
 * the labels. ClaimOrClosePressed reads those stored values later, so Init must run before the
 * button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

// The result of a finished tournament the player took part in: his rank and the prize it won (claimed here), or none.
public class RecentTournamentPopup : MonoBehaviour
{
	[SerializeField] private Text titleLabel;
	[SerializeField] private Text rankLabel;
	[SerializeField] private Text prizeLabel;
	[SerializeField] private Text claimButtonLabel;
	[SerializeField] private RawImage image;

	private ValreVoManager manager;
	private ValreVoManager.GetMatchDetailsResponse_TournamentDetails details;
	private string matchId;
	private ValreVoManager.GetCommonResponse_PrizeBundle prizeBundle;
	private string awardedPrizeId;

	public void Init(ValreVoManager _manager, ValreVoManager.GetMatchDetailsResponse_TournamentDetails _details, string _matchId, int _rank,
		ValreVoManager.GetCommonResponse_PrizeBundle _prizeBundle, string _awardedPrizeId = null)
	{
		manager = _manager;
		details = _details;
		matchId = _matchId;
		prizeBundle = _prizeBundle;
		awardedPrizeId = _awardedPrizeId;

		titleLabel.text = LocManager.Instance.Get(details.title);
		rankLabel.text = "RANK " + _rank;
		// A null bundle means the match won no prize. The prize label stays empty, and
		// GetClaimOrCloseText gets false, which matches the close branch of ClaimOrClosePressed.
		prizeLabel.text = prizeBundle != null ? LocManager.Instance.Get(prizeBundle.title) : string.Empty;
		claimButtonLabel.text = manager.GetClaimOrCloseText(prizeBundle != null);
		if (!string.IsNullOrEmpty(details.imageUrl))
		{
			manager.GetImageFromURL(image, details.imageUrl);
		}
	}

	// Claim with a prize, continue without one
	public void ClaimOrClosePressed()
	{
		if (prizeBundle != null)
		{
			// awardedPrizeId is null when Init was called without it, and it is passed on
			// unchanged.
			manager.AwardPrize(details.tournamentId, matchId, prizeBundle, awardedPrizeId);
		}
		else
		{
			manager.CloseRecentTournamentDetails(details.tournamentId, matchId);
		}
	}
}
