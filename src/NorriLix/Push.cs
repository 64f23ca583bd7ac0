namespace NorriLix
{
    /// <summary>
    /// Push notifications from the service given to Init, and the phone's local notifications.
    /// </summary>
    public static class Push
    {
        static IPush agent;

        public static void Init(IPush pushAgent)
        {
            agent = pushAgent;
        }

        /// <summary>
        /// Shows title and message after the given seconds. A pending notification with the same
        /// id is replaced.
        /// </summary>
        public static void ScheduleLocalNotification(string id, string title, string message, int seconds)
        {
            Device.LocalNotifications.Schedule(id, title, message, seconds);
        }

        public static void CancelAllLocalNotifications()
        {
            Device.LocalNotifications.CancelAll();
        }
    }
}
