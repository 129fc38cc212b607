/*
 * Pools GameObjects on a stack: recycled objects are deactivated and pushed, and retrieval pops
 * the most recent one or instantiates the prefab when the pool is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecycleStack
{
	private Stack<GameObject> pool = new Stack<GameObject>();

	public void Recycle(GameObject gameObj)
	{
		gameObj.SetActive(false);
		pool.Push(gameObj);
	}

	public GameObject RetrieveOrCreate(GameObject prefab, bool autoEnable = true)
	{
		GameObject newGameObj = (pool.Count > 0) ? pool.Pop() : GameObject.Instantiate(prefab);

		// Guards against the Stack object being destroyed while in the Recycle Stack.
		if (newGameObj == null )
			newGameObj = GameObject.Instantiate(prefab);

		if (autoEnable)
			newGameObj.SetActive(true);

		return newGameObj;
	}

	/// <summary>
	/// Empty destroys the pooled objects, while Clear only drops the references and leaves them
	/// inactive in the scene.
	/// </summary>
	public void Empty()
	{
		while (pool.Count > 0)
		{
			GameObject.Destroy(pool.Pop());
		}
	}

	public void Clear()
	{
		pool.Clear();
	}
}
