// Stand-in for the engine's UnityEngine.SocialPlatforms interfaces (the platform's game-service sign-in behind Social).
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// A social platform; only its name (ToString) is read.
    /// </summary>
    public interface ISocialPlatform
    {
    }

    /// <summary>
    /// The player signed in on this device.
    /// </summary>
    public interface ILocalUser
    {
        /// <summary>Signs the player in, then calls back with whether it worked.</summary>
        void Authenticate(Action<bool> _callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>
    /// The game only imports this namespace, so this marker is what makes it exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
