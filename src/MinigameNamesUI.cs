using System.Collections.Generic;
using BELMEZA.Minigame;
using UnityEngine;
using UnityEngine.UI;

// The names of a world's minigames on the pre-game billboard: one Text row each under the parent.
public class MinigameNamesUI
{
	private readonly RectTransform parent;
	private readonly List<GameObject> items = new List<GameObject>();

	public MinigameNamesUI(RectTransform _parent)
	{
		parent = _parent;
	}

	public void AddItem(MinigameDef def)
	{
		var item = new GameObject("Txt_MinigameName", typeof(RectTransform));
		item.transform.SetParent(parent, false);
		item.AddComponent<Text>().text = def.name;
		items.Add(item);
	}

	public void Clear()
	{
		foreach (GameObject item in items)
			Object.Destroy(item);
		items.Clear();
	}
}
