using System;

namespace WelteZa.Common
{
    public static class ValueExtensions
    {
        /// <summary>
        /// FieldHelper.SetValue called on the field itself: field.SetValue(value, changed).
        /// </summary>
        public static bool SetValue<T>(ref this T field, T value, Action changed) where T : struct
            => FieldHelper.SetValue(ref field, value, changed);

        /// <summary>
        /// Unix milliseconds as the local clock time.
        /// </summary>
        public static DateTime FromUnixTimeMilliseconds(this long milliseconds)
            => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
    }
}
