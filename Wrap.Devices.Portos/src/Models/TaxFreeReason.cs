/*
 * Tax-free reason values, serialized to JSON by member name, so the names must not change.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum TaxFreeReason
    {
        VATReverseCharge,
        VATExemptionGood,
        TravelAgency,
        UsedGood,
        Artwork,
        CollectiblesAndAntiques
    }
}
