/*
 * Assigns a new value through a ref parameter only when it differs from the current one, and
 * returns true only when an assignment happened, so callers can react to real changes alone.
 */
using UnityEngine;

namespace UiParticles
{
    /// <summary>
    /// Property setter backend.
    /// </summary>
    internal static class SetPropertyUtility
    {
        public static bool SetColor(ref Color currentValue, Color newValue)
        {
            // Each channel is compared exactly, so changing any one channel, such as alpha going
            // from 1 to 0.5, counts as a change.
            if (currentValue.r == newValue.r
                && currentValue.g == newValue.g
                && currentValue.b == newValue.b
                && currentValue.a == newValue.a)
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (currentValue.Equals(newValue))
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Two nulls count as equal, while a null current value with a non-null new value
            // counts as a change.
            if ((currentValue == null && newValue == null)
                || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }
}
