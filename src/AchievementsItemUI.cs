using UnityEngine;
using UnityEngine.UI;

// One achievement in a list: its name and whether it is done.
public class AchievementsItemUI : MonoBehaviour
{
	[SerializeField] private Text title;
	[SerializeField] private GameObject completeMark;

	public void Populate(Achievement achievement)
	{
		title.text = LocManager.Instance.Get(LocManager.Categories.Achievements, achievement.def.id);
		completeMark.SetActive(achievement.IsComplete());
	}
}
