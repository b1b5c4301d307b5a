/*
 * Data shapes for the Portos eKasa service's other calls: registering the location of a cash
 * register, identity, printer and drawer, certificates, QR payments, logs, storage, the index
 * table, licence checks and restarts. A location's JSON "type" field picks which subtype it is
 * read into, so one property can hold a GPS point, a street address or free text. Most types are
 * plain property bags; the only logic is in a few members that format or decode what was read.
 */
using System.Text;
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    /// <summary>A place of sale; its "type" is the <see cref="LocationType"/> name of the subtype.</summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "type")]
    [JsonDerivedType(typeof(CashRegisterGpsLocationDTO), nameof(LocationType.Gps))]
    [JsonDerivedType(typeof(CashRegisterPhysicalAddressLocationDTO), nameof(LocationType.PhysicalAddress))]
    [JsonDerivedType(typeof(CashRegisterOtherLocationDTO), nameof(LocationType.Other))]
    public abstract class CashRegisterLocationBaseDTO
    {
        /// <summary>
        /// Every location subtype shares the cash register code through this base.
        /// </summary>
        public string? CashRegisterCode { get; set; }
    }

    /// <summary>
    /// Written through the base type with "type":"Gps"; the client's options also accept "type"
    /// when it is not the first property.
    /// </summary>
    public class CashRegisterGpsLocationDTO : CashRegisterLocationBaseDTO
    {
        /// <summary>
        /// Each subtype has a property named Location, of a different type, so the discriminator
        /// alone decides how it is read.
        /// </summary>
        public GeoCoordinatesDTO? Location { get; set; }
    }

    public class CashRegisterPhysicalAddressLocationDTO : CashRegisterLocationBaseDTO
    {
        public PhysicalAddressDTO? Location { get; set; }
    }

    public class CashRegisterOtherLocationDTO : CashRegisterLocationBaseDTO
    {
        public OtherLocationDTO? Location { get; set; }
    }

    public class GeoCoordinatesDTO
    {
        public decimal Longitude { get; set; }

        public decimal Latitude { get; set; }
    }

    public class PhysicalAddressDTO
    {
        public string? StreetName { get; set; }

        public string? BuildingNumber { get; set; }

        /// <summary>
        /// A number, while the building number is text and so may hold letters.
        /// </summary>
        public long? PropertyRegistrationNumber { get; set; }

        public string? Municipality { get; set; }

        public string? PostalCode { get; set; }
    }

    public class OtherLocationDTO
    {
        public string? Value { get; set; }
    }

    public class RegisterLocationRequestDTO
    {
        /// <summary>
        /// Declared as the abstract base, so the discriminator is written and read here.
        /// </summary>
        public CashRegisterLocationBaseDTO? Data { get; set; }

        public string? ExternalId { get; set; }
    }

    public class RegisterLocationResultDTO
    {
        public RegisterLocationRequestDTO? Request { get; set; }

        public RegisterLocationResponseDTO? Response { get; set; }

        /// <summary>
        /// Same shape as the receipt result's flag, with the error filled when it is false.
        /// </summary>
        public bool? IsSuccessful { get; set; }

        public ErrorDTO? Error { get; set; }
    }

    public class RegisterLocationResponseDTO
    {
        public DateTime? ProcessDate { get; set; }
    }

    public class IdentityDTO
    {
        public string? Ico { get; set; }

        public string? Dic { get; set; }

        public string? IcDph { get; set; }

        public string? CorporateBodyFullName { get; set; }

        public PhysicalAddressDTO? PhysicalAddress { get; set; }

        public OrganizationUnitDTO? OrganizationUnit { get; set; }
    }

    public class OrganizationUnitDTO
    {
        public string? CashRegisterCode { get; set; }

        /// <summary>
        /// The organization unit carries the cash register code that ConfigPortos.EKasaRegisterCode
        /// expects.
        /// </summary>
        public CashRegisterType CashRegisterType { get; set; }

        public string? OrganizationUnitName { get; set; }

        public PhysicalAddressDTO? PhysicalAddress { get; set; }
    }

    public class PrinterStatusDTO
    {
        public PrinterStatus State { get; set; }

        public PrinterPaperStatus PaperStatus { get; set; }

        /// <summary>
        /// Joins the two enum names with a comma, for logs and messages.
        /// </summary>
        public override string ToString() => $"{State}, {PaperStatus}";
    }

    /// <summary>Nefiškálny text na tlač, s tokenmi formátovania.</summary>
    public class TextPrintContextDTO
    {
        public string? CashRegisterCode { get; set; }

        public string? Text { get; set; }

        /// <summary>
        /// Left out of the body when null.
        /// </summary>
        public List<NonfiscalReceiptContentFlags>? ContentFlags { get; set; }
    }

    public class PrintResultDTO
    {
        public bool Printed { get; set; }
    }

    public class OpenDrawerRequestDTO
    {
        public PrinterType PrinterName { get; set; } = PrinterType.Pos;
    }

    public class OpenDrawerResultDTO
    {
        public bool Opened { get; set; }
    }

    public class CertificateDTO
    {
        public KeyStoreType KeyStoreType { get; set; }

        /// <summary>The key store, base64.</summary>
        public string? Data { get; set; }

        /// <summary>
        /// A null password is left out of the body because null properties are not written.
        /// </summary>
        public string? Password { get; set; }
    }

    public class CertificateInfoDTO
    {
        public string? CashRegisterCode { get; set; }

        public string? SerialNumber { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Reported by the service, apart from ExpirationDate.
        /// </summary>
        public bool IsExpired { get; set; }
    }

    public class QrPaymentRequestDTO
    {
        public string? CashRegisterCode { get; set; }

        public decimal Amount { get; set; }

        public QrPaymentLinkSchemeProvider Scheme { get; set; }
    }

    public class QrPaymentDTO
    {
        public string? Id { get; set; }

        public decimal Amount { get; set; }

        public QrPaymentStatus Status { get; set; }

        /// <summary>
        /// Link of the QR payment, with its amount and status.
        /// </summary>
        public string? Link { get; set; }
    }

    public class QrPaymentRenderRequestDTO
    {
        public QrPaymentRendererName Renderer { get; set; }
    }

    public class PrintNonDeliveryNoticeResultDTO
    {
        public bool Printed { get; set; }
    }

    /// <summary>The service's logs: text, JSON or a zip archive, as the Accept header asked.</summary>
    public class LogsResponseDTO
    {
        /// <summary>
        /// The media type of the answer's Content-Type header, filled by the client along with the
        /// raw bytes.
        /// </summary>
        public string? ContentType { get; set; }

        public byte[] Data { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// Decodes Data as UTF-8 on each read, which gives readable text only for text or JSON
        /// logs, not for a zip.
        /// </summary>
        public string Text => Encoding.UTF8.GetString(Data);
    }

    public class EKasaProductInfoDTO
    {
        public string? Name { get; set; }

        public string? Version { get; set; }

        public string? Vendor { get; set; }
    }

    public class ProductIdDTO
    {
        public string? Id { get; set; }
    }

    public class ConnectivityMonitorStatusDTO
    {
        public InternetConnectionState State { get; set; }
    }

    public class IndexTableStatusDTO
    {
        public bool IsValid { get; set; }
    }

    public class IndexTableRestoreResultDTO
    {
        public IndexTableRestorationMode Mode { get; set; }

        public int RestoredCount { get; set; }
    }

    public class LicenseVerificationResultDTO
    {
        public bool IsValid { get; set; }

        public LicenseVerificationResultAlertType AlertType { get; set; }

        public string? Message { get; set; }
    }

    public class StorageInfoDTO
    {
        /// <summary>
        /// Set to empty objects, so they are not null when the answer leaves them out.
        /// </summary>
        public StorageProductDTO Product { get; set; } = new();

        public StorageCapacityDTO Capacity { get; set; } = new();

        public bool IsReadOnly { get; set; }
    }

    public class StorageProductDTO
    {
        public string? Name { get; set; }

        public string? SerialNumber { get; set; }

        public string? VendorName { get; set; }

        public string? Version { get; set; }
    }

    public class StorageCapacityDTO
    {
        /// <summary>
        /// Free space is Total minus Used: with Total 1000 and Used 250, 750 remain.
        /// </summary>
        public long Total { get; set; }

        public long Used { get; set; }
    }

    public class StorageDevicesDTO
    {
        public List<StorageDeviceDTO> Devices { get; set; } = new();
    }

    public class StorageDeviceDTO
    {
        public string? Name { get; set; }

        public DeviceType Type { get; set; }
    }

    public class ReceiptIdDTO
    {
        /// <summary>
        /// An int here, while the registered data and next receipt number types use long.
        /// </summary>
        public int ReceiptNumber { get; set; }
    }

    public class SystemRestartResultDTO
    {
        /// <summary>
        /// Whether the service is restarting after the request.
        /// </summary>
        public bool Restarting { get; set; }
    }
}
