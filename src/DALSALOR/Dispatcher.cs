/*
 * Runs callbacks once on a later frame through a lazily created MonoBehaviour singleton:
 * OnNextUnityUpdate queues them, LateUpdate moves the queue over, and the next Update calls and
 * clears them.
 */
using System.Collections.Generic;
using UnityEngine;



namespace DALSALOR
{
	public class Dispatcher : MonoBehaviour
	{
		private static Dispatcher instance = null;

		private List<Dispatcher.OnUnityUpdateF> nextUpdateListeners;

		private List<Dispatcher.OnUnityUpdateF> queuedListeners;

		public static Dispatcher Instance
		{
			get
			{
				if (Dispatcher.instance == null)
				{
					GameObject gameObject = new GameObject("Dispatcher");
					// AddComponent runs Awake at once on this new active object, so both lists
					// exist before Instance returns.
					Dispatcher.instance = gameObject.AddComponent<Dispatcher>();
				}
				return Dispatcher.instance;
			}
		}

		public Dispatcher()
		{
		}

		private void Awake()
		{
			this.nextUpdateListeners = new List<Dispatcher.OnUnityUpdateF>();
			this.queuedListeners = new List<Dispatcher.OnUnityUpdateF>();
		}

		public void OnNextUnityUpdate(Dispatcher.OnUnityUpdateF onUpdate)
		{
			this.queuedListeners.Add(onUpdate);
		}

		private void LateUpdate()
		{
			if (this.queuedListeners.Count > 0)
			{
				this.nextUpdateListeners.AddRange(this.queuedListeners);
				this.queuedListeners.Clear();
			}
		}

		private void Update()
		{
			if (this.nextUpdateListeners.Count > 0)
			{
				// Callbacks queued while this loop runs go to queuedListeners, so they wait for a
				// later frame instead of growing this list.
				for (int i = 0; i < this.nextUpdateListeners.Count; i++)
				{
					this.nextUpdateListeners[i]();
				}
				this.nextUpdateListeners.Clear();
			}
		}

		public delegate void OnUnityUpdateF();
	}
}
