/*
 * Outcome of processing a registration record, serialized to JSON as the member name.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum RegistrationRecordProcessStatus
    {
        Unprocessed,
        Processed,
        Unfinished,
        Failed
    }
}
