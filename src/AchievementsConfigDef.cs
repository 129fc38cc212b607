/*
 * Reads the achievement key/value config into integers: two scalar settings, plus one daily cap
 * for each AchievementCategoryType from Progression through Award. Get logs a missing key and
 * returns null, which Convert.ToInt32 turns into 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsConfigDef {

    public readonly int dailyPoolDuration;
    public readonly int numDaily;
    public Dictionary<AchievementCategoryType, int> dailyMaxCategoryCount;

    public AchievementsConfigDef(Dictionary<string, string> config) {
        dailyPoolDuration = System.Convert.ToInt32( Get(config, "daily_pool_duration") );
        numDaily = System.Convert.ToInt32( Get(config, "num_daily") );

        dailyMaxCategoryCount = new Dictionary<AchievementCategoryType,int>();
        // The enum is walked by integer value, so every value between the two ends needs a key
        // such as "daily_max_category_count_Progression".
        for (int i = (int)AchievementCategoryType.Progression; i <= (int)AchievementCategoryType.Award; ++i) {
            AchievementCategoryType category = (AchievementCategoryType)i;
            string key = "daily_max_category_count_" + category.ToString();

            dailyMaxCategoryCount[category] = System.Convert.ToInt32( Get(config, key) );
        }
    }

    public string Get(Dictionary<string, string> config, string key) {
        string value;
        if (!config.TryGetValue(key, out value)) {
            Debug.LogError(string.Format("Failed to find config key '{0}'", key));
        }
        return value;
    }
}
