/*
 * Wraps a local HTTP service behind one typed asynchronous method per endpoint, covering receipts,
 * locations, identities, printers, certificates, QR payments, the unprocessed queue, logs, storage
 * and system actions. Each method builds a request DTO, a query dictionary or a query-string path,
 * then hands it to one shared PortosApiClient through GetAsync, PostAsync or HeadAsync and returns
 * that call's PortosData result as is. The facade keeps no per-call state, so concurrency, retries
 * and connection status all live in the client, and the RetryPolicy, IsConnected and
 * LastSuccessfulConnection members read straight through to it. Open, Close and Dispose drive the
 * same client instance for its whole lifetime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Wrap.Devices.Portos.Models;

namespace Wrap.Devices.Portos
{
    /// <summary>
    /// Every public call here awaits with ConfigureAwait(false), so continuations do not return to
    /// the caller's synchronization context; keep that pattern when adding endpoints that a UI
    /// thread may call.
    /// </summary>
    public class PortosApi : IDisposable
    {
        /// <summary>
        /// The one client that every request goes through; it is created in the constructor and
        /// never replaced, so Reset, CancelAll and Dispose all act on the same instance.
        /// </summary>
        private readonly PortosApiClient _client;
        private readonly ConfigPortos _config;

        /// <summary>
        /// A null config throws ArgumentNullException before any client is built. The retry policy
        /// is handed to the client unchanged, null included.
        /// </summary>
        public PortosApi(ConfigPortos config, RetryPolicy retryPolicy = null)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _client = new PortosApiClient(config, retryPolicy);
        }

        /// <summary>
        /// Exposes the same client instance to code in this assembly, so anything done through it
        /// shares the retry policy and connection state with this facade.
        /// </summary>
        internal PortosApiClient Client => _client;

        /// <summary>
        /// Nothing is stored on the facade: reads return the client's current policy and writes
        /// replace it on the client.
        /// </summary>
        public RetryPolicy RetryPolicy
        {
            get => _client.RetryPolicy;
            set => _client.RetryPolicy = value;
        }

        /// <summary>
        /// Both values come from the client at the moment of reading, so they reflect whatever the
        /// client last recorded, not a snapshot taken here.
        /// </summary>
        public bool IsConnected => _client.IsConnected;
        public DateTime? LastSuccessfulConnection => _client.LastSuccessfulConnection;

        /// <summary>
        /// Returns the client's health task directly without awaiting it here, so any exception
        /// surfaces when the caller awaits.
        /// </summary>
        public Task<bool> CheckHealthAsync(CancellationToken cancellationToken = default)
        {
            return _client.CheckHealthAsync(cancellationToken);
        }

        /// <summary>
        /// Generic form for any receipt type: the caller supplies the print context as a ready DTO,
        /// unlike the typed methods below, which build one from a printer name and options.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterReceiptAsync<T>(
            T receipt,
            string externalId = null,
            RegisterReceiptPrintContextDTO printContext = null,
            CancellationToken cancellationToken = default)
        {
            var request = new RegisterReceiptRequestContextDTO<T>
            {
                Request = new RegisterReceiptRequestDTO<T>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printContext
            };

            // The whole context object, request plus optional print section, is the POST body.
            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Typed registration for cash register receipts; the six typed methods that follow share
        /// this shape and differ only in their DTO types and endpoint suffix.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterCashRegisterReceiptAsync(
            CashRegisterReceiptDTO receipt,
            string externalId = null,
            PrinterType? printerName = null,
            PrintOptionsBaseDTO printOptions = null,
            CancellationToken cancellationToken = default)
        {
            // A print section is built only when printerName has a value; with no printer name,
            // Print is null and any printOptions passed in are dropped, so options alone never
            // trigger printing.
            var request = new RegisterCashRegisterReceiptRequestContextDTO
            {
                Request = new RegisterReceiptRequestDTO<CashRegisterReceiptDTO>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printerName.HasValue
                    ? new RegisterReceiptPrintContextDTO
                    {
                        PrinterName = printerName.Value,
                        Options = printOptions
                    }
                    : null
            };

            // Posts to the cash_register suffix of the receipts path; the result type is the same
            // RegisterReceiptResultDTO used by every registration method.
            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/cash_register",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Same flow as the cash register method, with paragon DTOs and the paragon endpoint;
        /// printOptions again count only when printerName is set.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterParagonReceiptAsync(
            ParagonReceiptDTO receipt,
            string externalId = null,
            PrinterType? printerName = null,
            PrintOptionsBaseDTO printOptions = null,
            CancellationToken cancellationToken = default)
        {
            var request = new RegisterParagonReceiptRequestContextDTO
            {
                Request = new RegisterReceiptRequestDTO<ParagonReceiptDTO>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printerName.HasValue
                    ? new RegisterReceiptPrintContextDTO
                    {
                        PrinterName = printerName.Value,
                        Options = printOptions
                    }
                    : null
            };

            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/paragon",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Invoice variant: wraps an InvoiceReceiptDTO in its own context type and posts to the
        /// invoice endpoint.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterInvoiceReceiptAsync(
            InvoiceReceiptDTO receipt,
            string externalId = null,
            PrinterType? printerName = null,
            PrintOptionsBaseDTO printOptions = null,
            CancellationToken cancellationToken = default)
        {
            var request = new RegisterInvoiceReceiptRequestContextDTO
            {
                Request = new RegisterReceiptRequestDTO<InvoiceReceiptDTO>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printerName.HasValue
                    ? new RegisterReceiptPrintContextDTO
                    {
                        PrinterName = printerName.Value,
                        Options = printOptions
                    }
                    : null
            };

            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/invoice",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Invoice-paragon variant; the endpoint suffix joins both words with an underscore,
        /// matching the DTO pairing.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterInvoiceParagonReceiptAsync(
            InvoiceParagonReceiptDTO receipt,
            string externalId = null,
            PrinterType? printerName = null,
            PrintOptionsBaseDTO printOptions = null,
            CancellationToken cancellationToken = default)
        {
            var request = new RegisterInvoiceParagonReceiptRequestContextDTO
            {
                Request = new RegisterReceiptRequestDTO<InvoiceParagonReceiptDTO>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printerName.HasValue
                    ? new RegisterReceiptPrintContextDTO
                    {
                        PrinterName = printerName.Value,
                        Options = printOptions
                    }
                    : null
            };

            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/invoice_paragon",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Registers an invalid receipt through the invalid endpoint, using the same printer-name
        /// gate for the print section.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterInvalidReceiptAsync(
            InvalidReceiptDTO receipt,
            string externalId = null,
            PrinterType? printerName = null,
            PrintOptionsBaseDTO printOptions = null,
            CancellationToken cancellationToken = default)
        {
            var request = new RegisterInvalidReceiptRequestContextDTO
            {
                Request = new RegisterReceiptRequestDTO<InvalidReceiptDTO>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printerName.HasValue
                    ? new RegisterReceiptPrintContextDTO
                    {
                        PrinterName = printerName.Value,
                        Options = printOptions
                    }
                    : null
            };

            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/invalid",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Deposit variant; the body shape matches the other typed methods, only the DTO and the
        /// deposit suffix change.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterDepositReceiptAsync(
            DepositReceiptDTO receipt,
            string externalId = null,
            PrinterType? printerName = null,
            PrintOptionsBaseDTO printOptions = null,
            CancellationToken cancellationToken = default)
        {
            var request = new RegisterDepositReceiptRequestContextDTO
            {
                Request = new RegisterReceiptRequestDTO<DepositReceiptDTO>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printerName.HasValue
                    ? new RegisterReceiptPrintContextDTO
                    {
                        PrinterName = printerName.Value,
                        Options = printOptions
                    }
                    : null
            };

            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/deposit",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Withdraw variant, the last typed registration method, posting to the withdraw suffix.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> RegisterWithdrawReceiptAsync(
            WithdrawReceiptDTO receipt,
            string externalId = null,
            PrinterType? printerName = null,
            PrintOptionsBaseDTO printOptions = null,
            CancellationToken cancellationToken = default)
        {
            var request = new RegisterWithdrawReceiptRequestContextDTO
            {
                Request = new RegisterReceiptRequestDTO<WithdrawReceiptDTO>
                {
                    Data = receipt,
                    ExternalId = externalId
                },
                Print = printerName.HasValue
                    ? new RegisterReceiptPrintContextDTO
                    {
                        PrinterName = printerName.Value,
                        Options = printOptions
                    }
                    : null
            };

            return await _client.PostAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/withdraw",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks the service to print a copy of an existing receipt; the receipt is picked by the
        /// query parameters, and the POST has no body.
        /// </summary>
        public async Task<PortosData<PrintCopyResultDTO>> PrintReceiptCopyAsync(
            string cashRegisterCode,
            int? year = null,
            int? month = null,
            int? receiptNumber = null,
            string externalId = null,
            Guid? id = null,
            CancellationToken cancellationToken = default)
        {
            // CashRegisterCode is always sent; Uri.EscapeDataString throws ArgumentNullException
            // on null, so a null code fails here before any request goes out.
            var queryParams = new List<string>
            {
                $"CashRegisterCode={Uri.EscapeDataString(cashRegisterCode)}"
            };

            // Optional numbers are added only when set and in a fixed order. For example, code "A
            // 1", receiptNumber 5 and externalId "x/y" give
            // CashRegisterCode=A%201&ReceiptNumber=5&ExternalId=x%2Fy.
            if (year.HasValue) queryParams.Add($"Year={year.Value}");
            if (month.HasValue) queryParams.Add($"Month={month.Value}");
            if (receiptNumber.HasValue) queryParams.Add($"ReceiptNumber={receiptNumber.Value}");
            // An empty externalId counts as absent. Only the two string values are escaped here;
            // the numbers and the Guid need no escaping in their default string forms.
            if (!string.IsNullOrEmpty(externalId)) queryParams.Add($"ExternalId={Uri.EscapeDataString(externalId)}");
            if (id.HasValue) queryParams.Add($"Id={id.Value}");

            // The query string is built into the path by hand here, unlike most methods, which
            // give the client a dictionary, so escaping is done here and not by the client.
            var path = "/api/v1/requests/receipts/print_copy?" + string.Join("&", queryParams);

            // The explicit null is the request body; the client gets no payload for this POST.
            return await _client.PostAsync<PrintCopyResultDTO>(
                path,
                null,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches the next receipt number for one cash register; note the lower-case
        /// cashRegisterCode key, which differs from the capitalised key other methods use, so copy
        /// keys exactly per endpoint.
        /// </summary>
        public async Task<PortosData<NextReceiptNumberDTO>> GetNextReceiptNumberAsync(
            string cashRegisterCode,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>
            {
                ["cashRegisterCode"] = cashRegisterCode
            };

            return await _client.GetAsync<NextReceiptNumberDTO>(
                "/api/v1/requests/receipts/next_number",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Looks a receipt up by its id; the value goes into the dictionary raw, so any encoding is
        /// left to the client.
        /// </summary>
        public async Task<PortosData<RequestDetailsDTO>> GetReceiptDetailsAsync(
            string receiptId,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>
            {
                ["id"] = receiptId
            };

            return await _client.GetAsync<RequestDetailsDTO>(
                "/api/v1/requests/receipts/receipt",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same path as GetReceiptDetailsAsync but selects by cash register plus external
        /// id and reads the reply as a RegisterReceiptResultDTO and not a RequestDetailsDTO.
        /// </summary>
        public async Task<PortosData<RegisterReceiptResultDTO>> GetReceiptDetailsByExternalIdAsync(
            string cashRegisterCode,
            string externalId,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>
            {
                ["cashRegisterCode"] = cashRegisterCode,
                ["externalId"] = externalId
            };

            return await _client.GetAsync<RegisterReceiptResultDTO>(
                "/api/v1/requests/receipts/receipt",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// With no code, or an empty one, the dictionary stays empty and the query has no filter;
        /// with a code, only that register's location is requested. The reply is typed as a list
        /// either way.
        /// </summary>
        public async Task<PortosData<List<RegisterLocationResultDTO>>> GetCurrentLocationAsync(
            string cashRegisterCode = null,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(cashRegisterCode))
            {
                queryParams["CashRegisterCode"] = cashRegisterCode;
            }

            return await _client.GetAsync<List<RegisterLocationResultDTO>>(
                "/api/v1/requests/locations/current",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by the three Set*LocationAsync methods, so its null check and request shape apply
        /// to all of them.
        /// </summary>
        public async Task<PortosData<RegisterLocationResultDTO>> RegisterLocationAsync(
            CashRegisterLocationBaseDTO location,
            string externalId = null,
            CancellationToken cancellationToken = default)
        {
            // Rejects a null location before any request is built; externalId may be null.
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            // The location is sent under its base type CashRegisterLocationBaseDTO, so the derived
            // GPS, address or other DTO goes out as the Data of one request type.
            var request = new RegisterLocationRequestDTO
            {
                Data = location,
                ExternalId = externalId
            };

            return await _client.PostAsync<RegisterLocationResultDTO>(
                "/api/v1/requests/locations",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// A typed entry point: it only narrows the allowed DTO at compile time and then defers to
        /// RegisterLocationAsync.
        /// </summary>
        public async Task<PortosData<RegisterLocationResultDTO>> SetGpsLocationAsync(
            CashRegisterGpsLocationDTO location,
            string externalId = null,
            CancellationToken cancellationToken = default)
        {
            return await RegisterLocationAsync(location, externalId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Same delegation for a physical-address location; the null check and endpoint come from
        /// RegisterLocationAsync.
        /// </summary>
        public async Task<PortosData<RegisterLocationResultDTO>> SetPhysicalAddressLocationAsync(
            CashRegisterPhysicalAddressLocationDTO location,
            string externalId = null,
            CancellationToken cancellationToken = default)
        {
            return await RegisterLocationAsync(location, externalId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Same delegation for the remaining location kind.
        /// </summary>
        public async Task<PortosData<RegisterLocationResultDTO>> SetOtherLocationAsync(
            CashRegisterOtherLocationDTO location,
            string externalId = null,
            CancellationToken cancellationToken = default)
        {
            return await RegisterLocationAsync(location, externalId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists identities with no query parameters.
        /// </summary>
        public async Task<PortosData<List<IdentityDTO>>> GetIdentitiesAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<List<IdentityDTO>>(
                "/api/v1/identities",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the given identity as the body and reads back an IdentityDTO.
        /// </summary>
        public async Task<PortosData<IdentityDTO>> CreateIdentityAsync(
            IdentityDTO identity,
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<IdentityDTO>(
                "/api/v1/identities",
                identity,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// The cash register code becomes a path segment and is inserted as given, not as a query
        /// value.
        /// </summary>
        public async Task<PortosData<IdentityDTO>> GetIdentityAsync(
            string cashRegisterCode,
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<IdentityDTO>(
                $"/api/v1/identities/{cashRegisterCode}",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads printer status; no parameters are sent.
        /// </summary>
        public async Task<PortosData<PrinterStatusDTO>> GetPrinterStatusAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<PrinterStatusDTO>(
                "/api/v1/printers/status",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the caller's text print context as the POST body without changes.
        /// </summary>
        public async Task<PortosData<PrintResultDTO>> PrintTextAsync(
            TextPrintContextDTO request,
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<PrintResultDTO>(
                "/api/v1/printers/print",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the caller's drawer request straight through as the body.
        /// </summary>
        public async Task<PortosData<OpenDrawerResultDTO>> OpenDrawerAsync(
            OpenDrawerRequestDTO request,
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<OpenDrawerResultDTO>(
                "/api/v1/printers/open_drawer",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Requests a receipt as PDF; the reply is typed as a byte array, so reading the raw body
        /// is up to the client's GetAsync.
        /// </summary>
        public async Task<PortosData<byte[]>> GetPdfReceiptAsync(
            string cashRegisterCode,
            int? year = null,
            int? month = null,
            int? receiptNumber = null,
            string externalId = null,
            CancellationToken cancellationToken = default)
        {
            // Builds the same selection keys as PrintReceiptCopyAsync but as a dictionary with
            // unescaped values; CashRegisterCode is always present, even when null.
            var queryParams = new Dictionary<string, string>
            {
                ["CashRegisterCode"] = cashRegisterCode
            };
            if (year.HasValue) queryParams["Year"] = year.Value.ToString();
            if (month.HasValue) queryParams["Month"] = month.Value.ToString();
            if (receiptNumber.HasValue) queryParams["ReceiptNumber"] = receiptNumber.Value.ToString();
            if (!string.IsNullOrEmpty(externalId)) queryParams["ExternalId"] = externalId;

            // Unlike the print-copy method, this is a GET, and the dictionary is handed to the
            // client, which builds the query string.
            return await _client.GetAsync<byte[]>(
                "/api/v1/printers/pdf/receipt",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists certificates, for one register when a non-empty code is given and with no filter
        /// otherwise.
        /// </summary>
        public async Task<PortosData<List<CertificateInfoDTO>>> GetCertificatesAsync(
            string cashRegisterCode = null,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(cashRegisterCode))
            {
                queryParams["CashRegisterCode"] = cashRegisterCode;
            }

            return await _client.GetAsync<List<CertificateInfoDTO>>(
                "/api/v1/certificates",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads a certificate as the POST body and reads back its info.
        /// </summary>
        public async Task<PortosData<CertificateInfoDTO>> UploadCertificateAsync(
            CertificateDTO certificate,
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<CertificateInfoDTO>(
                "/api/v1/certificates",
                certificate,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Same optional-code rule as GetCertificatesAsync, but asks the latest endpoint for a
        /// single certificate.
        /// </summary>
        public async Task<PortosData<CertificateInfoDTO>> GetLatestCertificateAsync(
            string cashRegisterCode = null,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(cashRegisterCode))
            {
                queryParams["CashRegisterCode"] = cashRegisterCode;
            }

            return await _client.GetAsync<CertificateInfoDTO>(
                "/api/v1/certificates/latest",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Like GetLatestCertificateAsync, but asks the valid/latest endpoint.
        /// </summary>
        public async Task<PortosData<CertificateInfoDTO>> GetLatestValidCertificateAsync(
            string cashRegisterCode = null,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(cashRegisterCode))
            {
                queryParams["CashRegisterCode"] = cashRegisterCode;
            }

            return await _client.GetAsync<CertificateInfoDTO>(
                "/api/v1/certificates/valid/latest",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a QR payment from the caller's request DTO.
        /// </summary>
        public async Task<PortosData<QrPaymentDTO>> CreateQrPaymentAsync(
            QrPaymentRequestDTO request,
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<QrPaymentDTO>(
                "/api/v1/payments/qr",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// The payment id becomes a path segment, so status polling uses the id from
        /// CreateQrPaymentAsync.
        /// </summary>
        public async Task<PortosData<QrPaymentDTO>> GetQrPaymentStatusAsync(
            string paymentId,
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<QrPaymentDTO>(
                $"/api/v1/payments/qr/{paymentId}",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts render settings for an existing payment; the reply is read as a plain bool.
        /// </summary>
        public async Task<PortosData<bool>> RenderQrCodeAsync(
            string paymentId,
            QrPaymentRenderRequestDTO request,
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<bool>(
                $"/api/v1/payments/qr/{paymentId}/render",
                request,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts with an explicit null body; the payment id in the path alone selects the notice to
        /// print.
        /// </summary>
        public async Task<PortosData<PrintNonDeliveryNoticeResultDTO>> PrintNonDeliveryNoticeAsync(
            string paymentId,
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<PrintNonDeliveryNoticeResultDTO>(
                $"/api/v1/payments/qr/{paymentId}/print_non_delivery_notice",
                null,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Counts unprocessed queue items with a HEAD request to the same path that
        /// GetUnprocessedQueueItemsAsync reads, using the same filter keys but no Skip or Take. How
        /// the count is produced from the reply is up to the client's HeadAsync.
        /// </summary>
        public async Task<PortosData<int>> GetUnprocessedQueueItemsCountAsync(
            RegistrationType? type = null,
            Guid? id = null,
            string externalId = null,
            string cashRegisterCode = null,
            int? receiptNumberFrom = null,
            int? receiptNumberTo = null,
            DateTime? dateFrom = null,
            DateTime? dateTo = null,
            RegisterTokenFilterState? state = null,
            CancellationToken cancellationToken = default)
        {
            // Each filter is added only when set, and empty strings count as absent. Enums go out
            // as their member names and the Guid in its default hyphenated form.
            var queryParams = new Dictionary<string, string>();
            if (type.HasValue) queryParams["Type"] = type.Value.ToString();
            if (id.HasValue) queryParams["Id"] = id.Value.ToString();
            if (!string.IsNullOrEmpty(externalId)) queryParams["ExternalId"] = externalId;
            if (!string.IsNullOrEmpty(cashRegisterCode)) queryParams["CashRegisterCode"] = cashRegisterCode;
            if (receiptNumberFrom.HasValue) queryParams["ReceiptNumberFrom"] = receiptNumberFrom.Value.ToString();
            if (receiptNumberTo.HasValue) queryParams["ReceiptNumberTo"] = receiptNumberTo.Value.ToString();
            // Dates use a fixed invariant pattern with no fractional seconds and no offset, so
            // milliseconds are dropped and the DateTime's Kind is not sent.
            if (dateFrom.HasValue) queryParams["DateFrom"] = dateFrom.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (dateTo.HasValue) queryParams["DateTo"] = dateTo.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (state.HasValue) queryParams["State"] = state.Value.ToString();

            // HeadAsync takes no type argument; it already returns PortosData<int>, which this
            // method passes on.
            return await _client.HeadAsync(
                "/api/v1/queue/items/unprocessed",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches the queue items matching the same filters as the count method, plus optional
        /// paging.
        /// </summary>
        public async Task<PortosData<List<RegisterTokenDTO>>> GetUnprocessedQueueItemsAsync(
            RegistrationType? type = null,
            Guid? id = null,
            string externalId = null,
            string cashRegisterCode = null,
            int? receiptNumberFrom = null,
            int? receiptNumberTo = null,
            DateTime? dateFrom = null,
            DateTime? dateTo = null,
            RegisterTokenFilterState? state = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>();
            if (type.HasValue) queryParams["Type"] = type.Value.ToString();
            if (id.HasValue) queryParams["Id"] = id.Value.ToString();
            if (!string.IsNullOrEmpty(externalId)) queryParams["ExternalId"] = externalId;
            if (!string.IsNullOrEmpty(cashRegisterCode)) queryParams["CashRegisterCode"] = cashRegisterCode;
            if (receiptNumberFrom.HasValue) queryParams["ReceiptNumberFrom"] = receiptNumberFrom.Value.ToString();
            if (receiptNumberTo.HasValue) queryParams["ReceiptNumberTo"] = receiptNumberTo.Value.ToString();
            if (dateFrom.HasValue) queryParams["DateFrom"] = dateFrom.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (dateTo.HasValue) queryParams["DateTo"] = dateTo.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (state.HasValue) queryParams["State"] = state.Value.ToString();
            // Skip and Take are sent only when given; when they are left out, paging falls to the
            // service's defaults.
            if (skip.HasValue) queryParams["Skip"] = skip.Value.ToString();
            if (take.HasValue) queryParams["Take"] = take.Value.ToString();

            return await _client.GetAsync<List<RegisterTokenDTO>>(
                "/api/v1/queue/items/unprocessed",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Searches receipt registrations with a GET on the base receipts path, the path the
        /// generic registration method posts to.
        /// </summary>
        public async Task<PortosData<List<RegisterReceiptResultDTO>>> SearchReceiptRegistrationsAsync(
            Guid? id = null,
            string externalId = null,
            string cashRegisterCode = null,
            int? receiptNumberFrom = null,
            int? receiptNumberTo = null,
            DateTime? dateFrom = null,
            DateTime? dateTo = null,
            RegistrationRecordProcessStatus? status = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>();
            if (id.HasValue) queryParams["Id"] = id.Value.ToString();
            if (!string.IsNullOrEmpty(externalId)) queryParams["ExternalId"] = externalId;
            if (!string.IsNullOrEmpty(cashRegisterCode)) queryParams["CashRegisterCode"] = cashRegisterCode;
            if (receiptNumberFrom.HasValue) queryParams["ReceiptNumberFrom"] = receiptNumberFrom.Value.ToString();
            if (receiptNumberTo.HasValue) queryParams["ReceiptNumberTo"] = receiptNumberTo.Value.ToString();
            if (dateFrom.HasValue) queryParams["DateFrom"] = dateFrom.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (dateTo.HasValue) queryParams["DateTo"] = dateTo.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            // Filters on the process status enum, not the queue filter state used by the queue
            // methods, and sends it by member name.
            if (status.HasValue) queryParams["Status"] = status.Value.ToString();
            if (skip.HasValue) queryParams["Skip"] = skip.Value.ToString();
            if (take.HasValue) queryParams["Take"] = take.Value.ToString();

            return await _client.GetAsync<List<RegisterReceiptResultDTO>>(
                "/api/v1/requests/receipts",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers processing of queued requests for one register via a POST with no body
        /// argument.
        /// </summary>
        public async Task<PortosData<bool>> ProcessUnprocessedRequestsAsync(
            string cashRegisterCode,
            CancellationToken cancellationToken = default)
        {
            // The code is escaped into the path by hand; Uri.EscapeDataString throws
            // ArgumentNullException on null, so a null code fails before the request is sent.
            var path = $"/api/v1/requests/unprocessed/process?cashRegisterCode={Uri.EscapeDataString(cashRegisterCode)}";
            return await _client.PostAsync<bool>(
                path,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// filter must not be null, since its properties are read directly; page size and page
        /// number are always sent.
        /// </summary>
        public async Task<PortosData<PagedRequestsDTO>> GetRequestsAsync(
            RequestsFilterDTO filter,
            CancellationToken cancellationToken = default)
        {
            // Both paging values are sent even when zero, so the service always gets an explicit
            // page.
            var queryParams = new Dictionary<string, string>
            {
                ["pageSize"] = filter.PageSize.ToString(),
                ["pageNumber"] = filter.PageNumber.ToString()
            };

            // Optional filters use lower-case keys and the same invariant date pattern as the
            // queue methods; empty Type or CashRegisterCode strings are left out.
            if (filter.From.HasValue) queryParams["from"] = filter.From.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (filter.To.HasValue) queryParams["to"] = filter.To.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(filter.Type)) queryParams["type"] = filter.Type;
            if (filter.State.HasValue) queryParams["state"] = filter.State.Value.ToString();
            if (!string.IsNullOrEmpty(filter.CashRegisterCode)) queryParams["cashRegisterCode"] = filter.CashRegisterCode;

            return await _client.GetAsync<PagedRequestsDTO>(
                "/api/v1/requests",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Downloads service logs in the chosen format; the format changes only the Accept header,
        /// not the path.
        /// </summary>
        public async Task<PortosData<LogsResponseDTO>> GetLogsAsync(
            LogFormat format = LogFormat.Text,
            CancellationToken cancellationToken = default)
        {
            // Any LogFormat value outside the three named cases falls back to text/plain, the same
            // as the default format.
            var acceptHeader = format switch
            {
                LogFormat.Zip => "application/zip",
                LogFormat.Json => "application/json",
                LogFormat.Text => "text/plain",
                _ => "text/plain"
            };

            var headers = new Dictionary<string, string>
            {
                ["Accept"] = acceptHeader
            };

            // The Accept value is passed as a request header, not as a query parameter, and this
            // call sets its own 30000 ms timeout for the log download.
            return await _client.GetAsync<LogsResponseDTO>(
                "/api/v1/logs",
                headers: headers,
                timeoutMs: 30000,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads product information with no parameters.
        /// </summary>
        public async Task<PortosData<EKasaProductInfoDTO>> GetProductInfoAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<EKasaProductInfoDTO>(
                "/api/v1/product/info",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads a second product identifier from a sub-path of the product info endpoint.
        /// </summary>
        public async Task<PortosData<ProductIdDTO>> GetPpekKProductInfoAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<ProductIdDTO>(
                "/api/v1/product/info/ppekk",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the connectivity monitor status with no parameters.
        /// </summary>
        public async Task<PortosData<ConnectivityMonitorStatusDTO>> GetConnectivityMonitorStatusAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<ConnectivityMonitorStatusDTO>(
                "/api/v1/connectivity/status",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads index table status; pair with RestoreIndexTableAsync, which posts to the sibling
        /// restore path.
        /// </summary>
        public async Task<PortosData<IndexTableStatusDTO>> GetIndexTableStatusAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<IndexTableStatusDTO>(
                "/api/v1/index_table/status",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts with no body argument to start an index table restore.
        /// </summary>
        public async Task<PortosData<IndexTableRestoreResultDTO>> RestoreIndexTableAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<IndexTableRestoreResultDTO>(
                "/api/v1/index_table/restore",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts with no body argument and returns the verification result.
        /// </summary>
        public async Task<PortosData<LicenseVerificationResultDTO>> VerifyLicenseAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<LicenseVerificationResultDTO>(
                "/api/v1/license/verify",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads storage information with no parameters.
        /// </summary>
        public async Task<PortosData<StorageInfoDTO>> GetStorageInfoAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<StorageInfoDTO>(
                "/api/v1/storage/info",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists storage devices with no parameters.
        /// </summary>
        public async Task<PortosData<StorageDevicesDTO>> GetStorageDevicesAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.GetAsync<StorageDevicesDTO>(
                "/api/v1/storage/devices",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the last receipt number held in storage for one register, with the lower-case
        /// cashRegisterCode key.
        /// </summary>
        public async Task<PortosData<ReceiptIdDTO>> GetLastReceiptNumberFromStorageAsync(
            string cashRegisterCode,
            CancellationToken cancellationToken = default)
        {
            var queryParams = new Dictionary<string, string>
            {
                ["cashRegisterCode"] = cashRegisterCode
            };

            return await _client.GetAsync<ReceiptIdDTO>(
                "/api/v1/storage/last_receipt_number",
                queryParams,
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts with no body argument to ask the service to restart.
        /// </summary>
        public async Task<PortosData<SystemRestartResultDTO>> RestartSystemAsync(
            CancellationToken cancellationToken = default)
        {
            return await _client.PostAsync<SystemRestartResultDTO>(
                "/api/v1/system/restart",
                cancellationToken: cancellationToken
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Calls Reset on the existing client; no new client is created, so configuration and retry
        /// policy carry over.
        /// </summary>
        public void Open()
        {
            _client.Reset();
        }

        /// <summary>
        /// Calls CancelAll on the client but does not dispose it, so Open can reuse the same
        /// instance afterwards.
        /// </summary>
        public void Close()
        {
            _client.CancelAll();
        }

        /// <summary>
        /// Disposes the shared client; Open, Close and every request method use that same instance,
        /// so the facade should not be used after this.
        /// </summary>
        public void Dispose()
        {
            _client?.Dispose();
        }
    }
}
