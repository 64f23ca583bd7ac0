namespace Assets.SimpleAndroidNotifications.Enums
{
    /// <summary>
    /// Values follow declaration order (0, 1, 2), so reordering changes the int each name maps to.
    /// </summary>
    public enum NotificationExecuteMode
    {
        /// <summary>
        /// The alarm will be executed at approximately the same time, but not at exactly the same time.
        /// </summary>
        Inexact,
        /// <summary>
        /// The alarm will be executed exactly at the same time.
        /// </summary>
        Exact,
        /// <summary>
        /// Represents one of new modes which provides a new versatile and functional way to set exact alarms which were not previously supported on android.
        /// </summary>
        ExactAndAllowWhileIdle
    }
}
