using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Wrap.Devices.PayZenvafen;

/// <summary>
/// JSON conventions of the bank's messages.
/// </summary>
internal static class PayZenvafenComm
{
    internal static class Converter
    {
        /// <summary>Dates are kept as written, and enums are read by name or number.</summary>
        public static readonly JsonSerializerSettings Settings = new()
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = { new StringEnumConverter() },
        };
    }
}
