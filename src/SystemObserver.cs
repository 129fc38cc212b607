/*
 * Observer for system-wide events, each one a small struct carrying its data; listeners register
 * per type, as MapCharacter does for CharacterUnlocked, comparing the definition to find its own
 * character.
 */
using System.Collections.Generic;

public class SystemObserver : BaseObserver<ISystemEvent> {
	public struct CardUnlocked : ISystemEvent {
		public CardDef def;
	}

	public struct CharacterUnlocked : ISystemEvent {
		public CharacterDef def;
	}

	public struct AchievementComplete : ISystemEvent {
		public Achievement achievement;
	}

	public struct AchievementClaimed : ISystemEvent {
		public Achievement achievement;
		public List<Reward> rewards;
	}

	public struct AchievementClaimAnimComplete : ISystemEvent {
		public Achievement achievement;
	}

	public struct NavigateBack : ISystemEvent {
		public PanelID from;
		public PanelID to;
	}

	public struct ReceivedReward : ISystemEvent {
		public Reward reward;
	}
	public struct RefreshLocales : ISystemEvent {
	}

	public struct WatchedInterstitialAd : ISystemEvent {
		public string scope;
	}

	public struct WatchedRewardedAd : ISystemEvent {
		public string scope;
		/// <summary>
		/// Sent with the scope string alongside a flag for whether the ad was watched offline.
		/// </summary>
		public bool isOffline;
	}
}
