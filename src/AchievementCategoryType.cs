// An achievement group's category; the daily set holds at most Config's daily_max_category_count_<category> of each.
// Progression to Award must stay contiguous (AchievementsConfigDef walks them by number).
public enum AchievementCategoryType
{
	Progression,
	Skill,
	Social,
	Award,
}
