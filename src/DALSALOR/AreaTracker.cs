/*
 * Tracks named areas as active or inactive and times how long each has been active; Enter and Exit
 * flip the state and fire onEnter or onExit only on a real change, while Tick, called by the
 * owner, grows the duration of active areas.
 */
using System.Collections.Generic;
using UnityEngine;



namespace DALSALOR
{
	public class AreaTracker
	{
		public delegate void OnEnterF(string id, AreaTracker.Area area);

		public delegate void OnExitF(string id, AreaTracker.Area area);

		private Dictionary<string, AreaTracker.Area> areas = new Dictionary<string, AreaTracker.Area>();

		public AreaTracker.OnEnterF onEnter;

		public AreaTracker.OnExitF onExit;

		public bool Enter(string id)
		{
			AreaTracker.Area area = this.GetOrCreate(id);
			if (area.active)
			{
				return false;
			}
			// Duration restarts only on entry, so after Exit it keeps the last total until the
			// next Enter, and onExit sees the full time.
			area.duration = 0f;
			area.active = true;
			if (this.onEnter != null)
			{
				this.onEnter(id, area);
			}
			return true;
		}

		public bool Exit(string id)
		{
			// An unknown id is created here as inactive, so Exit returns false for it.
			AreaTracker.Area area = this.GetOrCreate(id);
			if (!area.active)
			{
				return false;
			}
			area.active = false;
			if (this.onExit != null)
			{
				this.onExit(id, area);
			}
			return true;
		}

		private AreaTracker.Area GetOrCreate(string id)
		{
			AreaTracker.Area area;
			if (!this.areas.TryGetValue(id, out area))
			{
				area = new AreaTracker.Area();
				this.areas[id] = area;
			}
			return area;
		}

		public void Tick(float dt)
		{
			Dictionary<string, AreaTracker.Area>.Enumerator enumerator = this.areas.GetEnumerator();
			while (enumerator.MoveNext())
			{
				AreaTracker.Area area = enumerator.Current.Value;
				if (!area.active)
				{
					continue;
				}
				area.duration += dt;
			}
		}

		public class Area
		{
			public float duration;

			public bool active;
		}
	}
}
