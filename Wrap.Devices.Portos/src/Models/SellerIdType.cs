/*
 * Seller identifier kinds, serialized by name, so the JSON carries the text DIC or ICDPH.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SellerIdType
    {
        DIC,
        ICDPH
    }
}
