/*
 * Receipt item kinds, serialized to JSON by member name, so renaming a member changes the JSON
 * text.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ReceiptItemType
    {
        Positive,
        ReturnedContainer,
        Returned,
        Correction,
        Discount,
        Advance,
        Voucher
    }
}
