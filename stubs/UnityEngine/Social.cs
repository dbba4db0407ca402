// Stand-in for the platform's game-service sign-in behind UnityEngine.Social: a plain local stand-in
// where the player is always signed in and the platform screens only print that they opened.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Entry point to the social platform: a local player who is always signed in.
    /// </summary>
    public static class Social
    {
        /// <summary>The platform in use; its ToString is "LocalSocialPlatform".</summary>
        public static ISocialPlatform Active { get; } = new LocalSocialPlatform();

        /// <summary>The local player; Authenticate always answers true.</summary>
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ShowAchievementsUI()
        {
            Console.Out.WriteLine("[social] achievements screen opened");
        }

        public static void ShowLeaderboardUI()
        {
            Console.Out.WriteLine("[social] leaderboard screen opened");
        }

        private sealed class LocalSocialPlatform : ISocialPlatform
        {
            public override string ToString() => "LocalSocialPlatform";
        }

        private sealed class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> _callback)
            {
                _callback(true);
            }
        }
    }
}
