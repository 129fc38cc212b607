/// <summary>
/// Group row layout: column 0 id, column 1 category enum name, column 2 maxCountInDailySet (null
/// gives 0, bad text throws).
/// </summary>
public class AchievementGroupDef {

    public readonly string id;
    public readonly AchievementCategoryType category;
    public readonly int maxCountInDailySet;

    public AchievementGroupDef(string[] data) {
        id = data[0];
        category = Helpers.ParseEnum<AchievementCategoryType>(data[1]);
        maxCountInDailySet = System.Convert.ToInt32(data[2]);
    }
}
