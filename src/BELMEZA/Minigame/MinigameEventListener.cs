/*
 * Base for components that react to a minigame's stages. Each one registers the Actions its
 * getters return with MinigameManager on Awake, and removes them again when it is destroyed.
 */
using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// A component that hears the current minigame's stages: the MinigameManager calls the Action each getter returns.
	public abstract class MinigameEventListener : MonoBehaviour
	{
		protected virtual void Awake()
		{
			// MinigameManager.Instance must already be set when this runs; getters that return
			// null are skipped.
			MinigameManager.Instance.RegisterEventListener(this);
		}

		protected virtual void OnDestroy()
		{
			// The manager removes a listener's delegates by equality, so each getter must return
			// an equal Action on both calls.
			if (MinigameManager.Instance)
				MinigameManager.Instance.DeregisterEventListener(this);
		}

		public virtual Action GetMinigameIntro() => null;
		public virtual Action GetMinigamePreGame() => null;
		public virtual Action GetMinigameStarted() => null;
		public virtual Action GetMinigameUpdate() => null;
		public virtual Action GetMinigamePostGame() => null;
		public virtual Action GetMinigameSuccess() => null;
		public virtual Action GetMinigameFailed() => null;
		public virtual Action GetMinigameOutro() => null;
		public virtual Action GetPaused() => null;
		public virtual Action GetUnpaused() => null;
	}
}
