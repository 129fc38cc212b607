// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms). Sign-in answers not signed in:
// localUser is never authenticated and leaderboards load no scores.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }

    public struct Range
    {
        public int from, count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    /// <summary>
    /// Unity's IScore also has leaderboardID, date, formattedValue and ReportScore; this one keeps
    /// three read-only members.
    /// </summary>
    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    /// <summary>
    /// Unity's ILeaderboard also has timeScope, title, loading, maxRange and SetUserFilter, which
    /// are missing here.
    /// </summary>
    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        IScore[] scores { get; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        class User : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) { Debug.Log("[Social] sign-in: not signed in"); callback?.Invoke(false); }
        }

        class Board : ILeaderboard
        {
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public Range range { get; set; } = new Range(1, 10);
            public IScore[] scores { get; } = new IScore[0];
            public IScore localUserScore => null;
            public void LoadScores(Action<bool> callback) { callback?.Invoke(false); }
        }

        public static ILocalUser localUser { get; } = new User();
        public static ILeaderboard CreateLeaderboard() { return new Board(); }
    }
}
