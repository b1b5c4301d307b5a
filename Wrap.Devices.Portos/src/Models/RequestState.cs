/*
 * Request progress states, serialized by name; Waiting is the default zero value.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum RequestState
    {
        Waiting,
        Processing,
        Processed,
        Error
    }
}
