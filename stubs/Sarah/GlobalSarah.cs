// Stand-in for the POS host ("Sarah"): its global debug switches and log.
namespace Sarah;

public static class GlobalSarah
{
    public static bool IsDebugMode { get; set; }

    /// <summary>Debug parameter names switched on, e.g. "MQTT".</summary>
    public static HashSet<string> DebugParams { get; } = new(StringComparer.OrdinalIgnoreCase);

    public static bool IsDebugParams(string name) => DebugParams.Contains(name);

    public static ServerManager ServerManager { get; } = new();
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
