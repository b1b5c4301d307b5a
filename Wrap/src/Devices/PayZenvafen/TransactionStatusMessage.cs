using Newtonsoft.Json;

namespace Wrap.Devices.PayZenvafen;

/// <summary>
/// Status of a payment transaction, as the bank publishes it under the cash register's topic.
/// </summary>
internal class TransactionStatusMessage
{
    [JsonProperty("endToEndId")]
    public string? EndToEndId { get; set; }

    [JsonProperty("status")]
    public TransactionStatus Status { get; set; }

    public override string ToString()
    {
        return $"EndToEndId: {EndToEndId}, Status: {Status}";
    }
}
