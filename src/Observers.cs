/*
 * Process-wide holder of the game, minigame and system observers. The static constructor, run on
 * first access while playing, creates a GameObject carrying this component; Awake keeps the first
 * instance across scene loads, creates the three observers and maps them by ObserverType, and
 * Update polls each one every frame so their Poll listeners fire.
 */
using UnityEngine;
using System.Collections.Generic;

public class Observers : MonoBehaviour 
{
	public static GameObserver game { get; private set; }
	public static MinigameObserver minigame { get; private set; }
	public static SystemObserver system { get; private set; }

	public static Observers instance;
	
	static Observers()
	{
		if (Application.isPlaying && instance == null)
		{
			GameObject observer = new GameObject("Observers");
			instance = observer.AddComponent<Observers>();
		}
	}
	
	private Dictionary<ObserverType, IBaseObserver> observersMap;
	
	void Awake()
	{
		// A second component destroys its own GameObject.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gameObject);
		
		game = new GameObserver();
		minigame = new MinigameObserver();
		system = new SystemObserver();
		
		observersMap = new Dictionary<ObserverType, IBaseObserver>();
		observersMap[ObserverType.Game] = game;
		observersMap[ObserverType.Minigame] = minigame;
		observersMap[ObserverType.System] = system;
	}
	
	void Update()
	{
		foreach(IBaseObserver o in observersMap.Values)
		{
			o.Poll();
		}
	}
	
	public static void RemoveAll(object target, bool force=false)
	{
		foreach(IBaseObserver o in instance.observersMap.Values)
		{
			o.RemoveAll(target, force);
		}
	}
}
