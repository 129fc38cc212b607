using UnityEngine;
using UnityEngine.UI;

// One achievement in a list: its description (in the current language), whether it is done, and (when the list
// offers them) its progress, a claim button while it is done and unclaimed, and a claimed mark.
public class AchievementsItemUI : MonoBehaviour
{
	[SerializeField] private Text title;
	[SerializeField] private GameObject completeMark;
	[SerializeField] private Text progressText;
	[SerializeField] private Button claimButton;
	[SerializeField] private GameObject claimedMark;

	private Achievement achievement;

	public void Populate(Achievement achievement)
	{
		this.achievement = achievement;
		string id = achievement.def.GetDescLocaleId();
		LocaleTextUI locale = title.GetComponent<LocaleTextUI>();
		if (locale != null)
			locale.SetLocaleText(id);
		else
			title.text = LocManager.Instance.Get(LocManager.Categories.Achievements, id);
		bool complete = achievement.IsComplete(), claimed = achievement.IsClaimed();
		completeMark.SetActive(complete);
		if (progressText != null)
		{
			int required;
			int progress = Unlockables.achievements.GetProgress(achievement, out required);
			progressText.gameObject.SetActive(!complete);
			progressText.text = Mathf.Min(progress, required) + "/" + required;
		}
		if (claimButton != null)
			claimButton.gameObject.SetActive(complete && !claimed);
		if (claimedMark != null)
			claimedMark.SetActive(claimed);
	}

	public void ClaimPressed()
	{
		if (Unlockables.achievements.Claim(achievement))
			Populate(achievement);
	}
}
