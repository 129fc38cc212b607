using System.Collections.Generic;
using UnityEngine;

// The map's achievements list: every active achievement (the day's set and the standing ones) in display order,
// refilled as achievements complete or are claimed.
public class AchievementsListUI : MonoBehaviour
{
	[SerializeField] private Transform content;
	[SerializeField] private GameObject itemPrefab;

	private void OnEnable()
	{
		Populate();
		Observers.system.Listen<SystemObserver.AchievementComplete>(this, ev => Populate());
		Observers.system.Listen<SystemObserver.AchievementClaimed>(this, ev => Populate());
	}

	private void OnDisable()
	{
		Observers.RemoveAll(this);
	}

	private void Populate()
	{
		Helpers.RemoveAllChildren(content);
		var list = new List<Achievement>(Unlockables.achievements.allActiveList);
		Unlockables.achievements.Sort(list);
		foreach (Achievement achievement in list)
		{
			GameObject item = Instantiate(itemPrefab, content);
			item.name = achievement.def.id;
			item.GetComponent<AchievementsItemUI>().Populate(achievement);
		}
	}
}
