// Stand-in for the phone's local notifications: it only keeps the pending ones, for the host and the tests to read.
using System;
using System.Collections.Generic;

namespace Device
{
    public class LocalNotification
    {
        public string Id;
        public string Title;
        public string Message;
        public int Seconds;
        /// <summary>Local wall-clock time at which the phone would show it.</summary>
        public DateTime FireTime;
    }

    public static class LocalNotifications
    {
        /// <summary>The notifications scheduled and not cancelled, oldest first.</summary>
        public static List<LocalNotification> Pending { get; } = new List<LocalNotification>();

        /// <summary>Records a notification due after the given seconds; one with the same id is replaced, as the phone does.</summary>
        public static void Schedule(string id, string title, string message, int seconds)
        {
            lock (Pending)
            {
                Pending.RemoveAll(n => n.Id == id);
                Pending.Add(new LocalNotification
                {
                    Id = id,
                    Title = title,
                    Message = message,
                    Seconds = seconds,
                    FireTime = DateTime.Now.AddSeconds(seconds),
                });
            }
        }

        public static void CancelAll()
        {
            lock (Pending)
            {
                Pending.Clear();
            }
        }
    }
}
