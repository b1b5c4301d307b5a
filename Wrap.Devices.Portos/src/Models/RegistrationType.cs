/*
 * Two registration kinds, Receipt and Location, serialized to JSON by name.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum RegistrationType
    {
        Receipt,
        Location
    }
}
