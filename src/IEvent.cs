// The event kinds the observer hubs carry, and the hubs by name.
public interface IEvent { }
public interface IGameEvent : IEvent { }
public interface IMinigameEvent : IEvent { }
public interface ISystemEvent : IEvent { }

public enum ObserverType
{
	Game,
	Minigame,
	System,
}
