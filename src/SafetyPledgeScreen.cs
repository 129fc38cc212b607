using UnityEngine;

// The "Pledging" transition scene's screen: the day's first round waits until the player takes the safety pledge
// (pledging allegiance to a character in the allegiance popup, if the scene has one, or keeping the current pledge).
public class SafetyPledgeScreen : MonoBehaviour
{
	[SerializeField] private PledgeAllegiancePopup allegiance;

	private bool pledged;

	private void Start()
	{
		if (allegiance != null)
			allegiance.Show(PledgeLeaderboardsPopup.GetThisWeek());
	}

	public void PledgePressed()
	{
		if (pledged)
			return;
		pledged = true;
		GameStateManager.Instance.pledgedToday = true;
		Observers.game.Dispatch(new GameObserver.SafetyPledge() { confirmed = true });
	}

	private void Update()
	{
		SeamlessTravelRequest request = GameStateManager.Instance.TravelRequest;
		if (pledged && request != null && request.FinishedLoading)
			request.TransitionToDestination();
	}
}
