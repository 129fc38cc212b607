/*
 * Typed publish/subscribe hub: listeners are filed by event Type and then by ListenType, each with
 * an optional invoke limit. Dispatch<T> calls Signal listeners at once and queues the event, and
 * Poll later delivers the queue to Poll listeners, so the owner must call Poll regularly. Every
 * dispatch walks a snapshot taken from a fixed per-depth pool, so callbacks may register, remove
 * or dispatch while it runs. Listeners leave by caller via RemoveAll, by callback method via
 * Remove<T>, or once their limit is reached, unless marked cannotDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// Poll listeners hear an event only when Poll drains the queue; Signal listeners are called inside
/// Dispatch itself.
/// </summary>
public enum ListenType
{
	Poll,
	Signal
}


public interface IBaseObserver
{
	// force removes event listeners regardless of cannotDestroy flags
	int RemoveAll(object target, bool force=false);

	string ToString();
	void Poll();
}

public abstract class BaseObserver<Event> : IBaseObserver where Event : IEvent
{
	public delegate void OnEventF<T>(T ev) where T : Event;

	public class Listener
	{
		public readonly Type type;
		public readonly object caller;
		public readonly OnEventF<Event> callback;
		/// <summary>
		/// Identifies the callback's method only, not its target instance, so Remove&lt;T&gt;
		/// treats delegates to the same method on different objects alike.
		/// </summary>
		public readonly int metaDataToken;
		/// <summary>
		/// Negative means unlimited.
		/// </summary>
		public readonly int maxInvokes;
		public int numInvokes { get; private set; }
		/// <summary>
		/// Makes RemoveAll and Remove&lt;T&gt; skip this listener unless forced, and keeps it
		/// registered after its limit is reached.
		/// </summary>
		public bool cannotDestroy;

		public Listener(Type type, object caller, OnEventF<Event> callback, int metaDataToken, int maxInvokes)
		{
			this.type = type;
			this.caller = caller;
			this.callback = callback;
			this.metaDataToken = metaDataToken;
			this.maxInvokes = maxInvokes;
			this.cannotDestroy = false;
		}

		public void Invoke(Event ev)
		{
			// Needed for listeners that stay registered past their limit: with cannotDestroy set
			// and maxInvokes 1, only the first dispatch reaches the callback.
			if (maxInvokes >= 0 && numInvokes >= maxInvokes)
				return;

			++numInvokes;
			callback(ev);
        }
	}

	public class PollEvent
	{
        public Type type;
        public Event ev;
	}

	// in order to allow removal of all listeners that share a caller (useful in OnDestroy), event listeners need to be discoverable from both their desired type / caller.
	//
	public class ListenerGroup : Dictionary<ListenType, List<Listener>> { }

	/// <summary>
	/// Lists are created on the first Listen for a type and listen type, and are kept even when
	/// emptied.
	/// </summary>
	protected Dictionary<Type, ListenerGroup> listeners;
	protected List<PollEvent> polledEvents;

	public BaseObserver()
	{
		listeners = new Dictionary<Type, ListenerGroup>();
		polledEvents = new List<PollEvent>();
		listenerDispatchIndex = 0;
		// Each nesting level gets its own snapshot list, so a nested dispatch never clears the one
		// its caller is still walking.
		listenerDispatchPool = new List<Listener>[kMaxDispatchDepth];
		for (int i=0; i<listenerDispatchPool.Length; ++i)
			listenerDispatchPool[i] = new List<Listener>();
	}

	//convenience
	public virtual Listener Listen <T>(object caller, OnEventF<T> callback) where T : Event
	{
		return Listen(caller, ListenType.Poll, callback, -1);
	}

	public virtual Listener ListenOnce<T>(object caller, OnEventF<T> callback) where T : Event
	{
		// A limit of 1 makes Dispatch drop the listener after its first delivery; the plain
		// variants pass -1, meaning no limit.
		return Listen(caller, ListenType.Poll, callback, 1);
    }

	public virtual Listener ListenSignal<T>(object caller, OnEventF<T> callback) where T : Event
	{
		return Listen(caller, ListenType.Signal, callback, -1);
	}

	public virtual Listener ListenSignalOnce<T>(object caller, OnEventF<T> callback) where T : Event
	{
        return Listen(caller, ListenType.Signal, callback, 1);
    }

	public virtual Listener Listen(Type eventType, object caller, OnEventF<Event> callback)
	{
		return Listen(eventType, caller, ListenType.Poll, callback, -1);
	}

	public virtual Listener ListenOnce(Type eventType, object caller, OnEventF<Event> callback)
	{
		return Listen(eventType, caller, ListenType.Poll, callback, 1);
    }

	public virtual Listener ListenSignal(Type eventType, object caller, OnEventF<Event> callback)
	{
		return Listen(eventType, caller, ListenType.Signal, callback, -1);
	}

	public virtual Listener ListenSignalOnce(Type eventType, object caller, OnEventF<Event> callback)
	{
        return Listen(eventType, caller, ListenType.Signal, callback, 1);
    }

	// verbose version
	public virtual Listener Listen<T>(object caller, ListenType listenType, OnEventF<T> callback, int maxInvokes=-1) where T : Event
	{
		// Fancy fancy! Wrap the callback in a function that will cast the event to the correct type agnostically
		OnEventF<Event> wrapCallback = x => callback((T)x);
		// Lookups use the exact Type, so a listener on a base type does not hear events dispatched
		// as a derived type.
		return Listen(typeof(T), caller, listenType, wrapCallback, maxInvokes);
	}
		
	// verbose version
	public virtual Listener Listen(Type eventType, object caller, ListenType listenType, OnEventF<Event> callback, int maxInvokes=-1)
	{
		// events must be derived from Event in order for type tracking to work
		if (!typeof(Event).IsAssignableFrom(eventType))
		{
			Debug.LogError(string.Format("event type '{0}' must be derived from '{1}'", eventType.FullName, typeof(Event).FullName));
			return null;
		}

		Listener newListener = new Listener(eventType, caller, callback, callback.Method.MetadataToken, maxInvokes);

		ListenerGroup listenerGroup;
		if (!listeners.TryGetValue(eventType, out listenerGroup))
		{
			listenerGroup = new ListenerGroup();
			listeners.Add(eventType, listenerGroup);
		}
		
		List<Listener> eventListeners;
		if (!listenerGroup.TryGetValue(listenType, out eventListeners))
		{
			eventListeners = new List<Listener>();
			listenerGroup.Add(listenType, eventListeners);
		}
		// catch accidental double-add
		else if (caller != null)
		{
			// Only logged: the duplicate is still added, with one error per matching listener, and
			// null callers are never checked.
			for (int i=0; i<eventListeners.Count; ++i)
			{
				if (eventListeners[i].type == eventType && eventListeners[i].caller == caller)
				{
					Debug.LogError(string.Format("You just added duplicate listeners of type {0} on caller type {1}. Are you sure you didn't forget to destroy your listener?", eventType.FullName, caller.GetType().FullName));
				}
			}
		}
		
		eventListeners.Add(newListener);

		return newListener;
	}

	public virtual int RemoveAll(object target, bool force=false)
	{
		int numDeleted = 0;
		
		foreach (ListenerGroup group in listeners.Values)
		{
			foreach (List<Listener> eventListeners in group.Values)
			{
				for (int i=0; i<eventListeners.Count; ++i)
				{
					if (!force && eventListeners[i].cannotDestroy)
						continue;

					if (eventListeners[i].caller != target)
						continue;

					// remove and keep index steady
					eventListeners.RemoveAt(i);
					--i;
					++numDeleted;
				}
			}
		}
		
		// Total over all event types and both listen types.
		return numDeleted;
	}

	public virtual void Remove<T>(OnEventF<T> callback, bool force=false) where T : Event
	{
		ListenerGroup group;
		if (!listeners.TryGetValue(typeof(T), out group))
			return;
			
		// Every listener under typeof(T), in both lists, whose recorded token equals this one is
		// removed, whatever its caller.
		int token = callback.Method.MetadataToken;
		
		foreach (List<Listener> eventListeners in group.Values)
		{
			for (int i=0; i<eventListeners.Count; ++i)
			{
				if (!force && eventListeners[i].cannotDestroy)
					continue;

				if (eventListeners[i].metaDataToken != token)
					continue;
	
				// remove and keep index steady
				eventListeners.RemoveAt(i);
				--i;
			}
		}
	}

	public virtual void Poll()
	{
		// Queued events are delivered newest first. Events dispatched by these callbacks stay queued
		// for the next Poll.
		int count = polledEvents.Count;
		// Walking backward from count-1 gives newest first: with A then B queued, B's listeners
		// run before A's.
		for (int i = count - 1; i >= 0; --i)
		{
			var poll = polledEvents[i];
			Dispatch(poll.type, ListenType.Poll, poll.ev);
		}

		// If a callback throws, this is not reached and the whole queue is delivered again on the
		// next Poll.
		polledEvents.RemoveRange(0, count);
	}

	public virtual void Dispatch<T>(T newEvent) where T : Event
	{
		// The key is the compile-time T, so calling with the base type as T reaches only listeners
		// registered on that base type.
		polledEvents.Add(new PollEvent { ev = newEvent, type = typeof(T) });

		// if not desired, just make polls signal+poll
		Dispatch(ListenType.Signal, newEvent);
	}

	// For events that carry no data.
	public virtual void Dispatch<T>() where T : Event, new()
	{
		Dispatch(new T());
	}

	private void Dispatch<T>(ListenType listenType, T newEvent) where T : Event
	{
		Dispatch(typeof(T), listenType, newEvent);
	}

	// used to allow infinite(TM) dispatches
	const int kMaxDispatchDepth = 15;
	List<Listener>[] listenerDispatchPool;
	int listenerDispatchIndex;

	private void Dispatch(Type eventType, ListenType listenType, Event newEvent)
	{
		ListenerGroup listenerGroup;
		if (!listeners.TryGetValue(eventType, out listenerGroup))
			return;

		List<Listener> eventListeners;
		if (!listenerGroup.TryGetValue(listenType, out eventListeners))
			return;
		
		// With kMaxDispatchDepth 15 this trips at index 7: a dispatch begun while seven are in
		// progress is dropped with a warning.
		if (listenerDispatchIndex >= kMaxDispatchDepth - 8)
		{
			Debug.LogWarning(string.Format("Max dispatch depth warning!"));
			return;
		}

		if (listenerDispatchIndex >= kMaxDispatchDepth)
		{
			Debug.LogError(string.Format("Max dispatch depth hit! Bailing!"));
			return;
		}
		
		// Listeners added by callbacks wait for the next dispatch; ones removed by callbacks are
		// still called in this pass.
		List<Listener> dispatches = listenerDispatchPool[listenerDispatchIndex];
		dispatches.Clear();
		dispatches.AddRange(eventListeners);
		++listenerDispatchIndex;
		
		try
		{
			for (int i=0; i<dispatches.Count; ++i)
			{
				Listener listener = dispatches[i];
				
				// A listener that has used up its limit is removed from the live list by
				// reference, never from the snapshot being walked.
				listener.Invoke(newEvent);
				
				// remove if type/call count matches
				// otherwise ignore
				// using a shadow copy. Indexes should never shift.
				if (!listener.cannotDestroy && listener.maxInvokes >= 0 && listener.numInvokes >= listener.maxInvokes)
					eventListeners.Remove(listener);
			}
		}
		finally
		{
			// A callback that throws still leaves this depth.
			--listenerDispatchIndex;
		}
	}

	public string ToString()
	{
		string result = string.Empty;

		foreach(KeyValuePair<Type, ListenerGroup> eventPair in listeners)
		{
			foreach(KeyValuePair<ListenType, List<Listener>> listenPair in eventPair.Value)
			{
				int count = listenPair.Value.Count;
				if (count == 0)
					continue;
				
				ListenType listenType = listenPair.Key;
                Type eventType = eventPair.Key;
				string listenInfo = string.Empty;

				Dictionary<string, int> map = new Dictionary<string, int>();
				foreach(Listener listener in listenPair.Value)
				{
					if (listener.caller == null)
						continue;
					
					string className;
					GameObject gameObject = listener.caller as GameObject;
                    // Unity's == treats a destroyed GameObject as null, so it is reported by its
                    // type name.
                    if (gameObject == null)
					{
						className = listener.caller.GetType().FullName;
					}
					else
					{
						className = gameObject.name + " [GameObject]";
					}

					if (map.ContainsKey(className))
						++map[className];
					else
						map[className] = 1;
				}

				foreach(string className in map.Keys)
				{
					int numListeners = map[className];
					listenInfo += string.Format("({0}: {1}) ", className, numListeners);
				}

				// E.g. two Poll listeners from callers of class Foo give "X: 2 Poll listener(s)
				// total - (Foo: 2) ", where the total also counts null callers.
				result += string.Format("{0}: {1} {2} listener(s) total - {3}\n", eventType.FullName, count, listenType, listenInfo);
			}
		}
		return result;
	}
}
