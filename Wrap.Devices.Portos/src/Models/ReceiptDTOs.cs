/*
 * Data shapes for registering receipts with the Portos eKasa service and reading back what it did
 * with them, serialized as JSON by the client's options. A request context pairs one receipt body
 * of a fixed type with an external id and a print context that picks the POS printer, e-mail or
 * PDF. The result types carry the service's stored copy of the request, the eKasa answer and an
 * error. Queue tokens, paged request listings and problem details describe later queries and error
 * answers.
 */
using System.Text.Json.Serialization;

namespace Wrap.Devices.Portos.Models
{
    /// <summary>Body of a receipt registration: { request: { data, externalId }, print }.</summary>
    public class RegisterReceiptRequestContextDTO<T>
    {
        /// <summary>
        /// Request and Print are nullable, so a context built without them is sent without those
        /// properties.
        /// </summary>
        public RegisterReceiptRequestDTO<T>? Request { get; set; }

        public RegisterReceiptPrintContextDTO? Print { get; set; }
    }

    public class RegisterReceiptRequestDTO<T>
    {
        /// <summary>
        /// Serialized by its declared type T, so a derived receipt assigned here loses its own
        /// fields; each receipt kind therefore needs the context subclass that closes T to it.
        /// </summary>
        public T? Data { get; set; }

        /// <summary>
        /// The stored request, request details and queue token each have an ExternalId field of the
        /// same name.
        /// </summary>
        public string? ExternalId { get; set; }
    }

    public class RegisterCashRegisterReceiptRequestContextDTO : RegisterReceiptRequestContextDTO<CashRegisterReceiptDTO> { }

    public class RegisterParagonReceiptRequestContextDTO : RegisterReceiptRequestContextDTO<ParagonReceiptDTO> { }

    public class RegisterInvoiceReceiptRequestContextDTO : RegisterReceiptRequestContextDTO<InvoiceReceiptDTO> { }

    public class RegisterInvoiceParagonReceiptRequestContextDTO : RegisterReceiptRequestContextDTO<InvoiceParagonReceiptDTO> { }

    public class RegisterInvalidReceiptRequestContextDTO : RegisterReceiptRequestContextDTO<InvalidReceiptDTO> { }

    public class RegisterDepositReceiptRequestContextDTO : RegisterReceiptRequestContextDTO<DepositReceiptDTO> { }

    public class RegisterWithdrawReceiptRequestContextDTO : RegisterReceiptRequestContextDTO<WithdrawReceiptDTO> { }

    /// <summary>Where the registered receipt goes: the POS printer, an e-mail or a PDF.</summary>
    public class RegisterReceiptPrintContextDTO
    {
        /// <summary>
        /// Defaults to the POS printer, so a print context set up only with options still prints.
        /// </summary>
        public PrinterType PrinterName { get; set; } = PrinterType.Pos;

        public PrintOptionsBaseDTO? Options { get; set; }
    }

    /// <summary>
    /// Derived types are listed without a discriminator: their extra fields, such as the e-mail
    /// address, are written, but no type name is, and reading yields only the base type.
    /// </summary>
    [JsonDerivedType(typeof(PrintingOptionsDTO))]
    [JsonDerivedType(typeof(EmailOptionsDTO))]
    public class PrintOptionsBaseDTO
    {
        public bool OpenDrawer { get; set; }
    }

    public class PrintingOptionsDTO : PrintOptionsBaseDTO { }

    public class EmailOptionsDTO : PrintOptionsBaseDTO
    {
        public string? To { get; set; }

        public string? RecipientDisplayName { get; set; }
    }

    /// <summary>Pokladničný doklad: položky, platby, hlavička a päta.</summary>
    public class CashRegisterReceiptDTO
    {
        /// <summary>
        /// A public getter with no setter is still written, so each subclass's override decides the
        /// "receiptType" sent, and the value is ignored when read.
        /// </summary>
        public virtual ReceiptType ReceiptType => ReceiptType.CashRegister;

        public string? CashRegisterCode { get; set; }

        public List<ReceiptItemDTO> Items { get; set; } = new();

        /// <summary>
        /// Items is never null by default and is written as [] when empty, while null payments are
        /// left out of the body.
        /// </summary>
        public List<ReceiptPaymentDTO>? Payments { get; set; }

        public decimal? RoundingAmount { get; set; }

        public string? HeaderText { get; set; }

        public string? FooterText { get; set; }
    }

    /// <summary>Paragón: doklad vystavený mimo eKasa a dodatočne zaevidovaný.</summary>
    public class ParagonReceiptDTO : CashRegisterReceiptDTO
    {
        public override ReceiptType ReceiptType => ReceiptType.Paragon;

        /// <summary>
        /// Non-nullable, so an unset number goes out as 0 and an unset date as DateTime.MinValue.
        /// </summary>
        public int ParagonNumber { get; set; }

        public DateTime IssueDate { get; set; }
    }

    /// <summary>Neplatný doklad.</summary>
    public class InvalidReceiptDTO : CashRegisterReceiptDTO
    {
        public override ReceiptType ReceiptType => ReceiptType.Invalid;
    }

    /// <summary>Úhrada faktúry.</summary>
    public class InvoiceReceiptDTO
    {
        /// <summary>
        /// Stands apart from the cash register receipt: an invoice payment has no items or
        /// payments, only an invoice number and an amount.
        /// </summary>
        public virtual ReceiptType ReceiptType => ReceiptType.Invoice;

        public string? CashRegisterCode { get; set; }

        public string? InvoiceNumber { get; set; }

        public decimal Amount { get; set; }
    }

    public class InvoiceParagonReceiptDTO : InvoiceReceiptDTO
    {
        public override ReceiptType ReceiptType => ReceiptType.InvoiceParagon;

        public int ParagonNumber { get; set; }

        public DateTime IssueDate { get; set; }
    }

    /// <summary>Vklad hotovosti.</summary>
    public class DepositReceiptDTO
    {
        /// <summary>
        /// Withdraw derives from this and changes only the receipt type it reports.
        /// </summary>
        public virtual ReceiptType ReceiptType => ReceiptType.Deposit;

        public string? CashRegisterCode { get; set; }

        public decimal Amount { get; set; }

        public string? HeaderText { get; set; }

        public string? FooterText { get; set; }
    }

    /// <summary>Výber hotovosti.</summary>
    public class WithdrawReceiptDTO : DepositReceiptDTO
    {
        public override ReceiptType ReceiptType => ReceiptType.Withdraw;
    }

    public class ReceiptItemDTO
    {
        public ReceiptItemType Type { get; set; }

        public string? Name { get; set; }

        public decimal? UnitPrice { get; set; }

        public QuantityDTO? Quantity { get; set; }

        /// <summary>
        /// Price is non-nullable and always written, while UnitPrice, Quantity, VAT rate and the
        /// other optional fields are left out when null.
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>Sadzba DPH v percentách; null pre vratný obal.</summary>
        public decimal? VatRate { get; set; }

        /// <summary>
        /// Null, and therefore left out, for an item that has no special tax regulation.
        /// </summary>
        public TaxFreeReason? SpecialRegulation { get; set; }

        public string? ReferenceReceiptId { get; set; }

        public string? VoucherNumber { get; set; }

        public string? Description { get; set; }

        public SellerDTO? Seller { get; set; }
    }

    public class QuantityDTO
    {
        public decimal Amount { get; set; }

        public string? Unit { get; set; }
    }

    public class SellerDTO
    {
        public string? Id { get; set; }

        public SellerIdType Type { get; set; }
    }

    public class ReceiptPaymentDTO
    {
        public string? Name { get; set; }

        public decimal Amount { get; set; }
    }

    /// <summary>Result of a registration: the request as the service keeps it, the eKasa answer, and an error.</summary>
    public class RegisterReceiptResultDTO
    {
        public RegisteredReceiptRequestDTO? Request { get; set; }

        public RegisterReceiptResponseDTO? Response { get; set; }

        /// <summary>true registered online, null accepted offline, false failed.</summary>
        public bool? IsSuccessful { get; set; }

        /// <summary>
        /// Filled when registration did not succeed, with the service's code and message.
        /// </summary>
        public ErrorDTO? Error { get; set; }
    }

    public class RegisteredReceiptRequestDTO
    {
        /// <summary>
        /// Nullable here, unlike RequestDetailsDTO and RegisterTokenDTO, where the id is required.
        /// </summary>
        public Guid? Id { get; set; }

        public string? ExternalId { get; set; }

        public DateTime? Date { get; set; }

        public RegisteredReceiptDataDTO? Data { get; set; }
    }

    public class RegisteredReceiptDataDTO
    {
        public ReceiptType ReceiptType { get; set; }

        public string? CashRegisterCode { get; set; }

        /// <summary>
        /// A long, as is NextReceiptNumberDTO.ReceiptNumber.
        /// </summary>
        public long? ReceiptNumber { get; set; }

        /// <summary>Overovací kód podnikateľa.</summary>
        [JsonPropertyName("okp")]
        public string? OKP { get; set; }

        public DateTime? IssueDate { get; set; }

        public DateTime? CreateDate { get; set; }

        public decimal? Amount { get; set; }
    }

    public class RegisterReceiptResponseDTO
    {
        /// <summary>
        /// Time at which the answer was processed.
        /// </summary>
        public DateTime? ProcessDate { get; set; }

        public ReceiptResponseDataDTO? Data { get; set; }
    }

    public class ReceiptResponseDataDTO
    {
        /// <summary>Unikátny identifikátor dokladu v eKasa.</summary>
        public string? Id { get; set; }
    }

    public class ErrorDTO
    {
        public int? Code { get; set; }

        public string? Message { get; set; }
    }

    public class PrintCopyResultDTO
    {
        public bool Printed { get; set; }
    }

    /// <summary>
    /// The number that the next registered receipt gets.
    /// </summary>
    public class NextReceiptNumberDTO
    {
        public long ReceiptNumber { get; set; }
    }

    public class RequestDetailsDTO
    {
        public Guid Id { get; set; }

        public string? ExternalId { get; set; }

        /// <summary>
        /// The request's processing state; RequestsFilterDTO can filter listings by the same state
        /// type.
        /// </summary>
        public RequestState State { get; set; }

        public DateTime? Date { get; set; }

        public RegisteredReceiptDataDTO? Data { get; set; }
    }

    public class RequestsFilterDTO
    {
        /// <summary>
        /// Defaults give the first page of twenty; the From, To, Type, State and cash register
        /// filters stay unset until given.
        /// </summary>
        public int PageSize { get; set; } = 20;

        public int PageNumber { get; set; } = 1;

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public string? Type { get; set; }

        public RequestState? State { get; set; }

        public string? CashRegisterCode { get; set; }
    }

    public class PagedRequestsDTO
    {
        /// <summary>
        /// Holds one page only, while TotalCount counts the matches across all pages.
        /// </summary>
        public List<RequestDetailsDTO> Items { get; set; } = new();

        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }
    }

    /// <summary>A registration waiting in the service's queue.</summary>
    public class RegisterTokenDTO
    {
        public Guid Id { get; set; }

        public string? ExternalId { get; set; }

        /// <summary>
        /// The kind of registration waiting, and its state in the queue.
        /// </summary>
        public RegistrationType Type { get; set; }

        public RegisterState State { get; set; }

        public string? CashRegisterCode { get; set; }

        public DateTime? Date { get; set; }
    }

    /// <summary>Problem details (RFC 7807) of an error answer, with the service's own code.</summary>
    public class ProblemDetailsDTO
    {
        /// <summary>
        /// Matches the JSON fields of an error answer; ApiException takes Detail, then Title, as
        /// its message.
        /// </summary>
        public string? Type { get; set; }

        public string? Title { get; set; }

        public int? Status { get; set; }

        public string? Detail { get; set; }

        /// <summary>
        /// The service's own error code; together with status 503, a code of -503 marks licence
        /// verification still in progress.
        /// </summary>
        public int? Code { get; set; }
    }
}
