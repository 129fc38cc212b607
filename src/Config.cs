/*
 * Static access point for configuration values managed on the server through Upsight. The
 * constants are the keys passed to the GetInt, GetString, GetBool and GetFloat readers, and each
 * reader goes straight to Upsight on every call without caching. The static constructor runs Init
 * before the first static method call, which starts Upsight, turns on managed-variable
 * synchronisation and subscribes a handler. Whenever variables sync, that handler logs a line and
 * records an analytics event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Threading;
using Timer = System.Timers.Timer;

public static class Config {

	#region Constants
	public const string kScoreMultiplier = "score_multiplier";

	/// <summary>
	/// These formats take a character identifier in place of {0}. For example, substituting the
	/// name "ace" gives unlock_character_ace_score, and the kids variant gives
	/// unlock_character_ace_score_kids.
	/// </summary>
	public const string kUnlockCharacterScoreFormat			= "unlock_character_{0}_score";
	public const string kUnlockCharacterScoreKidsFormat		= "unlock_character_{0}_score_kids";


	public const string kPledgeLeaderboardStartTime = "pledge_leaderboard_start_time";
	public const string kPledgeLeaderboardDuration = "pledge_leaderboard_duration";

	public const string kWOMTokenWeight = "WOM_token_weight";
	public const string kWOMCharacterWeight = "WOM_character_weight";
	public const string kWOMSpinWeight = "WOM_spin_weight";
	public const string kWOMLifeWeight = "WOM_life_weight";

	public const string kWOMWinRatio = "WOM_win_ratio";
    public const string kWOMMaxConsecutiveLoss = "WOM_max_consecutive_loss";

	//------------- grownups

	// prizes
	public const string kDOTDEntryCost = "DOTD_entry_cost";

    //----------------------------------
    public const string kInterstitialAdAfterNumRounds = "interstitial_ad_after_num_rounds";
    /// <summary>
    /// Read like every key here, through one of the typed getters, so the getter must match the
    /// type the server stores.
    /// </summary>
    public const string kInterstitialAdCooldown = "interstitial_ad_cooldown";
    //----------------------------------

    public const string kMaxExtraLifePopupsPerRound = "max_extra_life_popups_per_round";

	public const string kEnableMallBillboard = "enable_mall_billboard";
	public const string kMallUrl = "mall_url";

	public const string kEnableVideosBillboard = "enable_videos_billboard";
	public const string kVideosUrl = "videos_url";

	public const string kAppStoreUrl = "original_app_store_url";

    public const string kDifficultyPerFaster = "difficulty_ramp";
	public const string kGamesBetweenFaster = "games_between_faster";
	public const string kGamesBetweenFasterDOTD = "games_between_faster_DOTD";
	public const string kGamesBetweenFasterQuickPlay = "games_between_faster_quick_play";

    public const string kMilestoneCheckContentCooldown = "milestone_check_content_cooldown";
    public const string kMilestoneResendTimeout = "milestone_resend_timeout";
    public const string kMilestoneExpiryTimeout = "milestone_expiry_timeout";
    public const string kMilestoneMaxResendAttempts = "milestone_max_resend_attempts";

    public const string kBillboardTimeout = "billboard_timeout";

    public const string kNumMinigameVersionDecayGames = "num_minigame_version_decay_games";
    public const string kNumMinigameVersionDecayRounds = "num_minigame_version_decay_rounds";
    #endregion

    #region Fields

    private static Action<List<string>> ti;

	#endregion

	#region Static Constructor
	static Config() {
		Init();
	}
	#endregion
	
	#region Static Methods
	/// <summary>
	/// Init is public and is also run by the static constructor. Every extra call adds another
	/// synchronisation handler, so each sync would then log and report once per call.
	/// </summary>
	public static void Init() {
        UpsightManager.init();
        Upsight.setShouldSynchronizeManagedVariables(true);
        UpsightManager.managedVariablesDidSynchronizeEvent += variables => {
            Debug.Log("Config updated from server");
            Analytics.LogEvent(Analytics.kEvConfigUpdated);
        };
	}

	/// <summary>
	/// Each getter passes the key unchanged to the matching Upsight managed-variable call.
	/// </summary>
	public static int GetInt(string key) {
        return Upsight.getManagedInt(key);
	}
	
	public static string GetString(string key) {
        return Upsight.getManagedString(key);
    }
	
	public static bool GetBool(string key) {
        return Upsight.getManagedBool(key);
	}

	public static float GetFloat(string key) {
        return Upsight.getManagedFloat(key);
	}

	/// <summary>
	/// Returns a fixed message instead of any listing of variables.
	/// </summary>
	public static string Dump() {
        return "Dump only supported in editor";
    }

	public static void LogDump() {
	}
	#endregion
}
