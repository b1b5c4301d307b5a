// Stand-in for the maker's utility library (Tools): the exception that carries a message for the user.
using System.Diagnostics;

namespace Tools;

public class MessageException : Exception
{
    public MessageException(string message) : base(message) { }

    public MessageException(string message, string paramName) : base(message)
    {
        ParamName = paramName;
    }

    public MessageException(string message, TraceEventType eventType, bool showDialog) : base(message)
    {
        EventType = eventType;
        ShowDialog = showDialog;
    }

    public MessageException(string message, Exception? innerException) : base(message, innerException) { }

    public MessageException(string message, TraceEventType eventType, string? originalXml) : base(message)
    {
        EventType = eventType;
        OriginalXml = originalXml;
    }

    public string? ParamName { get; }

    /// <summary>The document (the host's bill XML) that the message is about.</summary>
    public string? OriginalXml { get; }

    /// <summary>How serious the message is.</summary>
    public TraceEventType EventType { get; } = TraceEventType.Error;

    /// <summary>Whether the host shows the message in a dialog.</summary>
    public bool ShowDialog { get; } = true;

    /// <summary>Whether the host shows the message as a balloon notification.</summary>
    public bool ShowBallon { get; set; }

    /// <summary>The level at which the host's own log records the message.</summary>
    public TraceEventType EventTypeApp { get; set; } = TraceEventType.Error;
}
