/*
 * Sends developer messages to the Unity console at log, warning or error level, with an optional
 * context object and the category's coloured tag in front when one is given.
 */
using UnityEngine;

namespace ZenleVia.Logging
{
    /// <summary>
    /// Developer logging: each message goes to the Unity console with its category in front.
    /// </summary>
    public static class DLogger
    {
        public static void LogDev(string message, Object context = null, DLogCategory category = null) =>
            Debug.Log(Format(message, category), context);

        public static void LogDevWarning(string message, Object context = null, DLogCategory category = null) =>
            Debug.LogWarning(Format(message, category), context);

        public static void LogDevError(string message, Object context = null, DLogCategory category = null) =>
            Debug.LogError(Format(message, category), context);

        /// <summary>
        /// Without a category the message passes unchanged; otherwise DLogCategory.ToString
        /// supplies the coloured name, followed by one space and the message.
        /// </summary>
        private static string Format(string message, DLogCategory category) =>
            category == null ? message : $"{category} {message}";
    }
}
