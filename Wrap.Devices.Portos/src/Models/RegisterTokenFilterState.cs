/*
 * The same states as RegisterState plus Unprocessed, which comes last; JSON uses the names, not
 * the numbers.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum RegisterTokenFilterState
    {
        Created,
        Initializing,
        InitializeFailed,
        Initialized,
        Processing,
        ProcessFailed,
        Processed,
        Canceled,
        Faulted,
        Unprocessed
    }
}
