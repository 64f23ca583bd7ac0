namespace Assets.SimpleAndroidNotifications.Enums
{
    /// <summary>
    /// Real levels rise from 0 to 5, so numeric comparisons such as &gt;= High follow importance.
    /// </summary>
    public enum NotificationImportance
    {
        /// <summary>
        /// Unspecified is -1000, outside the real range, so it stays distinct from every level. An
        /// unset field still reads as None (0), not Unspecified.
        /// </summary>
        Unspecified				= -1000,
        //
        // Summary:
        //     No sound, does not show in status bar. Use this for initial channel creation
        //     so that you don't spam users. You can update the channel to be more important.
        //
        // Remarks:
        //     Importance level: No sound, does not show in status bar.
        None                    = 0,
        //
        // Summary:
        //     No sound, shows in status bar in small size
        //
        // Remarks:
        //     Importance level: No sound, shows in status bar in small size
        Min                     = 1,
        //
        // Summary:
        //     No sound
        //
        // Remarks:
        //     Importance level: No sound
        Low                     = 2,
        //
        // Summary:
        //     Makes a sound. Use this for your main channels
        //
        // Remarks:
        //     Importance level: Makes a sound
        Default                 = 3,
        //
        // Summary:
        //     Makes a sound and appears as a heads-up notification. Most notifications should
        //     be HIGH.
        //
        // Remarks:
        //     Importance level: Makes a sound and appears as a heads-up notification
        High                    = 4,
        //
        // Summary:
        //     Makes a sound and appears as a heads-up notification, is similar to HIGH, but
        //     is more like required to interrupt the user immediately with sound and/or a
        //     heads-up.
        //
        // Remarks:
        //     Importance level: Makes a sound and appears as a heads-up notification
        Max                     = 5
    }
}
