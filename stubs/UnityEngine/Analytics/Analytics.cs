// Stand-in for the engine's analytics service (UnityEngine.Analytics): events are printed instead of sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Outcome of sending an event.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>
    /// Prints each custom event to standard output as `[analytics] name {key=value, …}`.
    /// </summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string _customEventName, IDictionary<string, object> _eventData)
        {
            string data = _eventData == null ? "" : string.Join(", ", _eventData.Select(_kv => _kv.Key + "=" + _kv.Value));
            Console.Out.WriteLine("[analytics] " + _customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
