/*
 * Defines the enumerations used by the device models. Most carry JsonStringEnumConverter, so
 * System.Text.Json writes and reads them by member name rather than by number, and the QR payment
 * enums replace those names with JsonStringEnumMemberName. The printing enums at the end have no
 * converter; TokenHelper and the token classes turn them into token parameter text themselves.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    /// <summary>
    /// With the string converter the member name is the wire value, so renaming a member changes
    /// the JSON while renumbering it does not.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum CashRegisterType
    {
        Standard = 0,
        Portable = 1,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum DeviceType
    {
        SerialPort = 0,
        SdCard = 1,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PrinterType
    {
        Pos = 0,
        Email = 1,
        Pdf = 2,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PrinterStatus
    {
        Unknown = 0,
        Ready = 1,
        Error = 2,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PrinterPaperStatus
    {
        Ready = 0,
        CoverOpen = 1,
        NearEnd = 2,
        Empty = 3,
        PaperJam = 4,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum KeyStoreType
    {
        PKCS12 = 0
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum LicenseVerificationResultAlertType
    {
        /// <summary>
        /// Members have no explicit values and are numbered from zero in declaration order; JSON
        /// still carries only the names.
        /// </summary>
        Info,
        Warning,
        Error,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum LogFormat
    {
        Text,
        Json,
        Zip,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum LocationType
    {
        Gps = 0,
        PhysicalAddress = 1,
        Other = 2,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ItemType
    {
        Positive = 0,
        Negative = 1,

        /// <summary>
        /// A line code 4 type with specified total discount amount.
        /// </summary>
        Discount = 2,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum InternetConnectionState
    {
        Unknown = 0,
        Up = 1,
        Down = 2,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum QrPaymentStatus
    {
        /// <summary>
        /// The wire text is the lower-camel name given here, e.g. PartiallyPaid is written and read
        /// as partiallyPaid.
        /// </summary>
        [JsonStringEnumMemberName("pending")]
        Pending,
        [JsonStringEnumMemberName("partiallyPaid")]
        PartiallyPaid,
        [JsonStringEnumMemberName("paid")]
        Paid,
        [JsonStringEnumMemberName("overpaid")]
        Overpaid,
        [JsonStringEnumMemberName("expired")]
        Expired,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum QrPaymentLinkSchemeProvider
    {
        [JsonStringEnumMemberName("payme")]
        Payme,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum QrPaymentRendererName
    {
        [JsonStringEnumMemberName("posPrinter")]
        PosPrinter,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum IndexTableRestorationMode
    {
        Full,
        BackwardsPartial,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum NonfiscalReceiptContentFlags
    {
        None = 0,
        PriceInformation = 1,
    }

    /// <summary>
    /// Pozícia, na ktorej sa má tlačiť human readable interpretation dát.
    /// </summary>
    public enum HriPosition
    {
        /// <summary>
        /// BarcodeToken writes these as lowercase names, e.g. Above as above, and the parser reads
        /// them case-insensitively, so the member names rather than the numbers form the token
        /// text.
        /// </summary>
        None = 0,
        Above = 1,
        Below = 2,
        Both = 3
    }

    /// <summary>
    /// Veľkosť loga.
    /// </summary>
    public enum LogoSize
    {
        /// <summary>
        /// LogoToken writes the lowercase member name, e.g. DoubleWidth as doublewidth, and
        /// ParseLogoToken reads it back case-insensitively.
        /// </summary>
        Normal = 0,
        DoubleWidth = 1,
        DoubleHeight = 2,
        Quadruple = 3
    }

    /// <summary>
    /// Šírka elementu v bodoch.
    /// </summary>
    public enum BarcodeElementWidth
    {
        /// <summary>
        /// Unlike the other printing enums, these numbers are the token text: BarcodeToken writes
        /// (int)ElementWidth and TokenHelper casts the parsed integer back, so the values must stay
        /// fixed. Semithin (3) is the default and is left out of the token.
        /// </summary>
        Semithin = 3,
        Thin = 2,
        UltraThin = 1,
        Normal = 4,
        Semithick = 5,
        Thick = 6,
    }

    /// <summary>
    /// Druh čiarového kódu.
    /// </summary>
    public enum BarcodeType
    {
        /// <summary>
        /// EAN-8 barcode
        /// </summary>
        Ean8 = 0,

        /// <summary>
        /// EAN-13 barcode
        /// </summary>
        Ean13 = 1,

        /// <summary>
        /// Code 128
        /// </summary>
        Code128 = 2,

        /// <summary>
        /// Code 39
        /// </summary>
        Code39 = 3,

        /// <summary>
        /// Code 93
        /// </summary>
        Code93
    }
}
