// Stand-in for the maker's utility library (Tools, Tools.Converters): the extension methods and
// helpers that the drivers call.
using System.Globalization;
using System.Reflection;

namespace Tools
{
    public static class ToolsExtensions
    {
        public static bool HasAny<T>(this IEnumerable<T>? items) => items != null && items.Any();

        /// <summary>The trimmed text, or null when nothing is left.</summary>
        public static string? TrimOrDefault(this string? text)
        {
            var trimmed = text?.Trim();
            return string.IsNullOrEmpty(trimmed) ? null : trimmed;
        }

        /// <summary>The attribute of an enum member, or <paramref name="defaultValue"/> when it has none.</summary>
        public static T GetAttribute<T>(this Enum value, T defaultValue) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<T>() ?? defaultValue;
        }

        /// <summary>Lets the task run on; its failure goes to <paramref name="onException"/>. Returns the observing task.</summary>
        public static Task SafeFireAndForget(this Task task, Action<Exception>? onException = null)
        {
            return task.ContinueWith(t =>
            {
                if (t.Exception != null)
                    onException?.Invoke(t.Exception.InnerException ?? t.Exception);
            }, TaskScheduler.Default);
        }
    }

    public static class ToolsLocal
    {
        /// <summary><paramref name="text"/> padded on the left with <paramref name="fill"/> to <paramref name="length"/> characters.</summary>
        public static string PadLeft(string text, int length, string fill)
        {
            var builder = new System.Text.StringBuilder();
            while (builder.Length + text.Length < length)
                builder.Append(fill);
            return builder.ToString(0, Math.Max(0, length - text.Length)) + text;
        }
    }

    public static class VersionDll
    {
        /// <summary>The version of the calling assembly.</summary>
        public static string GetMyDllVersion() => Assembly.GetCallingAssembly().GetName().Version?.ToString() ?? string.Empty;
    }
}

namespace Tools.Converters
{
    public static class ConvertExtensions
    {
        /// <summary>The number rounded towards zero, or null when it does not fit an int.</summary>
        public static int? ToInt(this double value) => double.IsFinite(value) && value >= int.MinValue && value <= int.MaxValue ? (int)value : null;

        public static int ToInt(this string? text, int defaultValue) => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static long? ToLong(this string? text) => long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;

        public static DateTime ToDateTime(this DateTime? value, DateTime defaultValue) => value ?? defaultValue;
    }
}
