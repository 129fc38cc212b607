using UnityEngine;

// The "Pledging" transition scene's screen: the day's first round waits until the player takes the safety pledge.
public class SafetyPledgeScreen : MonoBehaviour
{
	private bool pledged;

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
