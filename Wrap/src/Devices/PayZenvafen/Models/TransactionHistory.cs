/*
 * Holds one transaction history record read with Newtonsoft.Json, where each JsonProperty maps a
 * camelCase JSON key to a nullable property, so a key missing from the payload leaves its property
 * null. ToString gives a short line with only the transaction ID, organization name and creation
 * time, and null values show as empty text.
 */
using Newtonsoft.Json;

namespace Wrap.Devices.PayZenvafen.Models;

/// <summary>
/// Represents a transaction history entry
/// </summary>
internal class TransactionHistory
{
    [JsonProperty("transactionId")]
    public string? TransactionId { get; set; }

    [JsonProperty("createdAt")]
    public DateTime? CreatedAt { get; set; }

    [JsonProperty("indexedAt")]
    public DateTime? IndexedAt { get; set; }

    [JsonProperty("matchedAt")]
    public DateTime? MatchedAt { get; set; }

    [JsonProperty("organizationId")]
    public string? OrganizationId { get; set; }

    [JsonProperty("organizationName")]
    public string? OrganizationName { get; set; }

    [JsonProperty("requestId")]
    public string? RequestId { get; set; }

    [JsonProperty("publishedAt")]
    public DateTime? PublishedAt { get; set; }

    [JsonProperty("receivedAt")]
    public DateTime? ReceivedAt { get; set; }

    public override string ToString()
    {
        return $"Transaction ID: {TransactionId}, Organization: {OrganizationName}, Created: {CreatedAt}";
    }
}
