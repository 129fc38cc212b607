/*
 * Relays animation-driven moments to code. Other components register delegates per
 * AnimationRelayEvents value, and each public On, Notify or Show method runs that value's list in
 * registration order, doing nothing if none is registered. CustomTrigger instead invokes one of
 * the Inspector-assigned UnityEvents by index. The callback table is built in Awake, so
 * registration must happen after this component has woken.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AnimEventRelay : MonoBehaviour {

    [SerializeField]
    private UnityEvent[] CustomCallback;

    private Dictionary<AnimationRelayEvents, List<AnimRelayDelegate>> m_callbacks;

    // Use this for initialization
    void Awake () {
        m_callbacks = new Dictionary<AnimationRelayEvents, List<AnimRelayDelegate>>();
	}

    /// <summary>Use this method for triggering custom events from Animation</summary>
    public void CustomTrigger(int _index)
    {
        // Invokes only when IsValidIndex accepts the index and that slot is assigned.
        if (CustomCallback.IsValidIndex(_index) && CustomCallback[_index] != null)
        {
            CustomCallback[_index].Invoke();
        }
    }

    public void RegisterCallback(AnimRelayDelegate function, AnimationRelayEvents type)
    {
        if (m_callbacks.ContainsKey(type) == false)
        {
            m_callbacks.Add(type, new List<AnimRelayDelegate>());
        }
        // The same delegate (same target and method) is added at most once per event type.
        if (m_callbacks[type].Contains(function) == false)
        {
            m_callbacks[type].Add(function);
        }
    }

    public void OnIntroFinished()
    {
        if (!m_callbacks.ContainsKey(AnimationRelayEvents.IntroFinished))
        {
            return;
        }

        // Count is re-read on each pass, so a callback that registers another one for this event
        // also gets it run in the same dispatch.
        for (int i = 0; i < m_callbacks[AnimationRelayEvents.IntroFinished].Count; i++)
        {
            m_callbacks[AnimationRelayEvents.IntroFinished][i]();
        }
    }

    public void OnOutroFinished()
    {
        if (!m_callbacks.ContainsKey(AnimationRelayEvents.OutroFinished))
        {
            return;
        }
        for (int i = 0; i < m_callbacks[AnimationRelayEvents.OutroFinished].Count; i++)
        {
            m_callbacks[AnimationRelayEvents.OutroFinished][i]();
        }

    }

    public void OnFasterFinished()
    {
        if (!m_callbacks.ContainsKey(AnimationRelayEvents.FasterFinished))
        {
            return;
        }
        for (int i = 0; i < m_callbacks[AnimationRelayEvents.FasterFinished].Count; i++)
        {
            m_callbacks[AnimationRelayEvents.FasterFinished][i]();
        }

    }

    /// <summary>
    /// Same dispatch pattern as OnIntroFinished, here for GameFailed.
    /// </summary>
    public void NotifyGameFailed()
    {
        if (!m_callbacks.ContainsKey(AnimationRelayEvents.GameFailed))
        {
            return;
        }
        for (int i = 0; i < m_callbacks[AnimationRelayEvents.GameFailed].Count; i++)
        {
            m_callbacks[AnimationRelayEvents.GameFailed][i]();
        }
    }

    public void NotifyGameSuccess()
    {
        if (!m_callbacks.ContainsKey(AnimationRelayEvents.GameSucceeded))
        {
            return;
        }
        for (int i = 0; i < m_callbacks[AnimationRelayEvents.GameSucceeded].Count; i++)
        {
            m_callbacks[AnimationRelayEvents.GameSucceeded][i]();
        }
    }

    public void ShowOutro()
    {
        if (!m_callbacks.ContainsKey(AnimationRelayEvents.ShowOutro))
        {
            return;
        }
        for (int i = 0; i < m_callbacks[AnimationRelayEvents.ShowOutro].Count; i++)
        {
            m_callbacks[AnimationRelayEvents.ShowOutro][i]();
        }
    }
}
