/*
 * Special regulation kinds, serialized to JSON by member name rather than number.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SpecialRegulation
    {
        UsedGoods,
        ArtWork,
        CollectorsItemsAndAntiques,
        TravelService

    }
}
