// Stand-in for the Unity engine: Social and UnityEngine.SocialPlatforms, with a player who is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new SignedOutUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            // This stub always calls back false and submits nothing; Unity passes the score to the
            // active social platform.
            callback?.Invoke(false);
        }

        public static void ShowLeaderboardUI()
        {
            StandIn.Driver.Output("Social: leaderboard");
        }

        private sealed class SignedOutUser : ILocalUser
        {
            public bool authenticated => false;

            public void Authenticate(Action<bool> callback)
            {
                StandIn.Driver.Output("Social: not signed in");
                callback?.Invoke(false);
            }
        }
    }
}
