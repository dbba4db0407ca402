// Stand-in for the video ad SDK: "plays" a preroll ad for a few seconds of real time (nothing is shown,
// nothing is fetched, nothing is paid) and then sends the SDK's end-of-show message back to the game.
using System;
using System.Collections;
using UnityEngine;

namespace Ads
{
    /// <summary>
    /// Plays one preroll ad at a time and reports its end as "SHOW_ENDED".
    /// </summary>
    public static class VideoAdService
    {
        private const float prerollSeconds = 2f;

        /// <summary>When true the service prints nothing.</summary>
        public static bool Quiet { get; set; }

        /// <summary>
        /// Plays a preroll on _runner's coroutines; real time is counted, so a paused game
        /// (time scale 0) does not stop the ad.
        /// </summary>
        public static void PlayPreroll(MonoBehaviour _runner, Action<string> _onMessage)
        {
            _runner.StartCoroutine(play(_onMessage));
        }

        private static IEnumerator play(Action<string> _onMessage)
        {
            log("preroll started");
            float end = Time.realtimeSinceStartup + prerollSeconds;
            while (Time.realtimeSinceStartup < end)
            {
                yield return null;
            }
            log("preroll ended");
            _onMessage("SHOW_ENDED");
        }

        private static void log(string _text)
        {
            if (!Quiet)
            {
                Debug.Log("[ads] " + _text);
            }
        }
    }
}
