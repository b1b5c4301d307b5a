/*
 * Receipt kinds, serialized to JSON as member names rather than numbers, so the names must stay
 * stable.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ReceiptType
    {
        CashRegister,
        Paragon,
        Invoice,
        InvoiceParagon,
        Invalid,
        Deposit,
        Withdraw
    }
}
