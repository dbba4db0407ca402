// Stand-in for the phone's local notification service (the operating system's scheduler that the
// mobile notifications API hands notifications to). Nothing is shown: each scheduled notification
// is kept in Pending and printed as "[notification] ...".
using System;
using System.Collections.Generic;

public static class LocalNotifications
{
    public struct Notification
    {
        public DateTime FireTimeUtc;
    }

    private static readonly List<Notification> pending = new List<Notification>();

    /// <summary>
    /// The notifications scheduled and not yet cancelled.
    /// </summary>
    public static IReadOnlyList<Notification> Pending
    {
        get { return pending; }
    }

    public static void Schedule(string _title, string _body, DateTime _fireTimeUtc)
    {
        pending.Add(new Notification { FireTimeUtc = _fireTimeUtc });
        Console.WriteLine("[notification] scheduled \"" + _title + ": " + _body + "\" at " + _fireTimeUtc.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") + "Z");
    }

    public static void CancelAll()
    {
        Console.WriteLine("[notification] cleared " + pending.Count);
        pending.Clear();
    }
}
