/*
 * Register lifecycle states, serialized by name; the order here sets only the numeric values,
 * which the JSON does not carry.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum RegisterState
    {
        Created,
        Initializing,
        InitializeFailed,
        Initialized,
        Processing,
        ProcessFailed,
        Processed,
        Canceled,
        Faulted
    }
}
