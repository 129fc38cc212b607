// A reward the game grants, named by its id (as GameStateManager.GiveReward takes it).
public class Reward
{
	public string id;
}
