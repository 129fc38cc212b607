/*
 * Gives a full-screen state object its shared lifecycle: Show stores a callback and activates the
 * object, and Close runs that callback once and then clears it.
 */
using System;
using UnityEngine;

public class GameStateObject : MonoBehaviour {

	protected Action finishedCallback;

	public virtual void Show( Action _finishedCallback ) {

		finishedCallback = _finishedCallback;
		gameObject.SetActive( true );
	}

	public virtual void Close() {

		if (finishedCallback != null) {
			finishedCallback();
			finishedCallback = null;
		}
	}

	public virtual void Restart() {

	}
}
