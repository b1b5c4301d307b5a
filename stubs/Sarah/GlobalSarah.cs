// Stand-in for the POS host ("Sarah"): its global services as the drivers call them: debug
// switches, the log, messages and exceptions shown to the user, statistics, external displays.
using System.Diagnostics;

namespace Sarah;

public static class GlobalSarah
{
    public static bool IsDebugMode { get; set; }

    /// <summary>Debug parameter names switched on, e.g. "MQTT".</summary>
    public static HashSet<string> DebugParams { get; } = new(StringComparer.OrdinalIgnoreCase);

    public static bool IsDebugParams(string name) => DebugParams.Contains(name);

    public static ServerManager ServerManager { get; } = new();

    /// <summary>The messages and exceptions that the host showed or logged, newest last.</summary>
    public static List<string> Messages { get; } = new();

    /// <summary>The bills whose statistics were recorded.</summary>
    public static List<Bill> Statistics { get; } = new();

    /// <summary>The host's external devices (customer displays) by their code.</summary>
    public static Dictionary<string, IExternalDisplay> ExternalDisplays { get; } = new();

    public static void HandleException(Exception ex, bool showDialog, string? message = null)
    {
        Record($"{TraceEventType.Error}: {message ?? ex.Message} ({ex.Message})");
    }

    public static void HandleMessage(TraceEventType eventType, string message, bool showDialog, bool showBalloon, string source)
    {
        Record($"{eventType}: {message} [{source}]");
    }

    public static void LogStat(Bill bill)
    {
        lock (Statistics)
            Statistics.Add(bill);
    }

    /// <summary>Runs <paramref name="action"/> on each external display whose code is listed.</summary>
    public static void DoOnExternalDevice(Action<IExternalDisplay> action, IEnumerable<string>? codes)
    {
        foreach (var code in codes ?? Enumerable.Empty<string>())
        {
            if (ExternalDisplays.TryGetValue(code, out var display))
                action(display);
        }
    }

    private static void Record(string line)
    {
        lock (Messages)
            Messages.Add(line);
        ServerManager.LogAction(line);
    }
}

public class ServerManager
{
    /// <summary>The log lines written through <see cref="LogAction"/>.</summary>
    public List<string> Log { get; } = new();

    public void LogAction(string message)
    {
        lock (Log) Log.Add(message);
    }
}
