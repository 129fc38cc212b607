/*
 * Maps names to callbacks so that Dispatch runs the one registered under a name and ignores
 * unknown names. Listen throws on a duplicate name until Reset clears every entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimEventListener : MonoBehaviour {

	private Dictionary<string, System.Action> listeners = new Dictionary<string, System.Action>();

    public void Listen(string listenerName, System.Action action)
    {
        listeners.Add(listenerName, action);
    }

    public void Dispatch(string listenerName)
    {
        System.Action action;
        if (listeners.TryGetValue(listenerName, out action))
        {
            action();
        }
    }

    public void Reset()
    {
        listeners.Clear();
    }
    
}
