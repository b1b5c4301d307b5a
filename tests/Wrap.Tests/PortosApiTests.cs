/*
 * Tests the HTTP client against a local service that each test starts fresh, so receipt numbering,
 * queues and recorded prints begin empty every time. The tests cover receipt registration and
 * lookup, the offline queue, printer calls, locations, identities, certificates, QR payments,
 * service state, how error answers are mapped, connection retries, and the text token format. Most
 * tests call the client and then check both its typed answer and what the service recorded, such
 * as `Receipts`, `Printed` and `DrawerOpenings`. Switches on the service, such as `Offline`,
 * `PrinterState` and `FailNextRequest`, change its answers partway through a test.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Stubs.Devices.Portos;
using Wrap.Devices.Portos;
using Wrap.Devices.Portos.Models;
using DeviceType = Wrap.Devices.Portos.Models.DeviceType;
using TextAlignment = Wrap.Devices.Portos.Models.TextAlignment;

namespace Wrap.Tests;

public sealed class PortosApiTests : IAsyncLifetime
{
    /// <summary>
    /// Cash register code sent with every request; the service records receipts under it, so
    /// per-code searches and counts find them.
    /// </summary>
    private const string Code = "88812345678900001";
    private PortosServiceStandIn service = null!;
    private PortosApi api = null!;

    /// <summary>
    /// xUnit runs this before each test, so every test gets its own service instance on a new URL
    /// and a client bound to it.
    /// </summary>
    public async Task InitializeAsync()
    {
        service = await PortosServiceStandIn.StartAsync();
        api = new PortosApi(new ConfigPortos { ServiceUrl = service.Url });
    }

    public async Task DisposeAsync()
    {
        // The client is disposed before the service it talks to is stopped.
        api.Dispose();
        await service.DisposeAsync();
    }

    /// <summary>
    /// One-item receipt whose single cash payment equals the item price, so the total and the
    /// payments always agree; the price defaults to 5.
    /// </summary>
    private static CashRegisterReceiptDTO Receipt(decimal price = 5m) => new()
    {
        CashRegisterCode = Code,
        Items = { new ReceiptItemDTO { Type = ReceiptItemType.Positive, Name = "Káva", UnitPrice = price, Quantity = new QuantityDTO { Amount = 1, Unit = "ks" }, Price = price, VatRate = 23 } },
        Payments = new List<ReceiptPaymentDTO> { new() { Name = "Hotovosť", Amount = price } },
    };

    [Fact]
    public async Task RegisterReceipts_OfEveryKind_AndReadThemBack()
    {
        // This external id contains a space, `&` and `/`; the lookups further down must return it
        // unchanged.
        var ext = "ext & id/1";
        // The email printer options make the service record the print as a line starting with
        // `Email: ` and the address, which is checked below.
        var cash = (await api.RegisterCashRegisterReceiptAsync(Receipt(), ext, PrinterType.Email, new EmailOptionsDTO { To = "a@b.sk" })).Response;
        await api.RegisterParagonReceiptAsync(new ParagonReceiptDTO { CashRegisterCode = Code, ParagonNumber = 7, IssueDate = new DateTime(2026, 1, 2) });
        await api.RegisterInvoiceReceiptAsync(new InvoiceReceiptDTO { CashRegisterCode = Code, InvoiceNumber = "FV1", Amount = 10 });
        await api.RegisterInvoiceParagonReceiptAsync(new InvoiceParagonReceiptDTO { CashRegisterCode = Code, InvoiceNumber = "FV2", Amount = 3, ParagonNumber = 8 });
        await api.RegisterInvalidReceiptAsync(new InvalidReceiptDTO { CashRegisterCode = Code });
        await api.RegisterDepositReceiptAsync(new DepositReceiptDTO { CashRegisterCode = Code, Amount = 50 });
        await api.RegisterWithdrawReceiptAsync(new WithdrawReceiptDTO { CashRegisterCode = Code, Amount = 20 });
        // The generic call is given a deposit DTO and is recorded as a Deposit, so the receipt
        // type follows the DTO's type. It is the only call with `OpenDrawer` set, so exactly one
        // drawer opening is expected.
        var generic = (await api.RegisterReceiptAsync(new DepositReceiptDTO { CashRegisterCode = Code, Amount = 1 }, "g1", new RegisterReceiptPrintContextDTO { Options = new PrintingOptionsDTO { OpenDrawer = true } })).Response;

        Assert.True(cash.IsSuccessful);
        Assert.Equal(1, cash.Request!.Data!.ReceiptNumber);
        Assert.Matches("^([0-9A-F]{8}-){4}[0-9A-F]{8}$", cash.Request.Data.OKP);
        Assert.StartsWith("O-", cash.Response!.Data!.Id);
        // One entry per registration in call order; the eighth is the deposit from the generic
        // call.
        Assert.Equal(new[] { "CashRegister", "Paragon", "Invoice", "InvoiceParagon", "Invalid", "Deposit", "Withdraw", "Deposit" }, service.Receipts.Select(r => (string)r["receiptType"]!));
        // Receipt numbers count up across all receipt kinds, so the eighth registration gets
        // number 8.
        Assert.Equal(8, generic.Request!.Data!.ReceiptNumber);
        Assert.Equal(1, service.DrawerOpenings);
        Assert.StartsWith("Email: a@b.sk", service.Printed[0]);

        var byExternal = (await api.GetReceiptDetailsByExternalIdAsync(Code, ext)).Response;
        Assert.Equal(cash.Request.Id, byExternal.Request!.Id);
        var byId = (await api.GetReceiptDetailsAsync(cash.Request.Id.ToString()!)).Response;
        Assert.Equal(RequestState.Processed, byId.State);
        Assert.Equal(ext, byId.ExternalId);
        // After eight registrations the next free number is 9.
        Assert.Equal(9, (await api.GetNextReceiptNumberAsync(Code)).Response.ReceiptNumber);
        Assert.Single((await api.SearchReceiptRegistrationsAsync(externalId: ext, cashRegisterCode: Code)).Response);
        // The range 2 to 3 is inclusive and returns the paragon and the invoice receipts, in
        // number order.
        Assert.Equal(new long?[] { 2, 3 }, (await api.SearchReceiptRegistrationsAsync(cashRegisterCode: Code, receiptNumberFrom: 2, receiptNumberTo: 3)).Response.Select(r => r.Request!.Data!.ReceiptNumber));
        // With 8 requests and a page size of 3, page 3 would hold items 7 to 9; only 7 and 8
        // exist, so it has 2 items.
        var page = (await api.GetRequestsAsync(new RequestsFilterDTO { PageSize = 3, PageNumber = 3, CashRegisterCode = Code })).Response;
        Assert.Equal(8, page.TotalCount);
        Assert.Equal(2, page.Items.Count);
    }

    [Fact]
    public async Task UnprocessedQueue_CountsListsAndProcessesOfflineReceipts()
    {
        // While offline, the service queues registrations instead of processing them.
        service.Offline = true;
        await api.RegisterCashRegisterReceiptAsync(Receipt(), "off-1");
        var offline = (await api.RegisterCashRegisterReceiptAsync(Receipt(), "off-2")).Response;
        service.Offline = false;

        // A queued receipt has no result yet, so `IsSuccessful` is null, not false.
        Assert.Null(offline.IsSuccessful);
        Assert.Equal(2, (await api.GetUnprocessedQueueItemsCountAsync(RegistrationType.Receipt, cashRegisterCode: Code)).Response);
        // Queued items are listed in the order they were registered.
        Assert.Equal(new[] { "off-1", "off-2" }, (await api.GetUnprocessedQueueItemsAsync(cashRegisterCode: Code)).Response.Select(t => t.ExternalId));
        Assert.True((await api.ProcessUnprocessedRequestsAsync(Code)).Response);
        Assert.Equal(0, (await api.GetUnprocessedQueueItemsCountAsync(cashRegisterCode: Code)).Response);
        // After the queue is processed, the receipt found by its external id is successful.
        Assert.True((await api.GetReceiptDetailsByExternalIdAsync(Code, "off-2")).Response.IsSuccessful);
    }

    [Fact]
    public async Task Printer_StatusTextDrawerCopyAndPdf()
    {
        // Registers receipt number 1 with a total of 7.5; the copy and the PDF below both refer to
        // it.
        await api.RegisterCashRegisterReceiptAsync(Receipt(7.5m), "p-1");

        Assert.Equal(PrinterStatus.Ready, (await api.GetPrinterStatusAsync()).Response.State);
        Assert.True((await api.PrintTextAsync(new TextPrintContextDTO { CashRegisterCode = Code, Text = "Ahoj" })).Response.Printed);
        Assert.True((await api.OpenDrawerAsync(new OpenDrawerRequestDTO())).Response.Opened);
        Assert.True((await api.PrintReceiptCopyAsync(Code, externalId: "p-1")).Response.Printed);
        Assert.StartsWith("KÓPIA", service.Printed.Last());
        // The PDF is looked up by year, month and receipt number, so the current date is used to
        // match the receipt registered just above.
        var pdf = (await api.GetPdfReceiptAsync(Code, DateTime.Now.Year, DateTime.Now.Month, 1)).Response;
        Assert.StartsWith("%PDF-1.4", Encoding.Latin1.GetString(pdf));
        Assert.Contains("Spolu: 7.5", Encoding.Latin1.GetString(pdf));

        // Once the printer reports Error, the status call returns it, and a print request fails
        // with `ApiException` instead of returning `Printed` false.
        service.PrinterState = "Error";
        Assert.Equal(PrinterStatus.Error, (await api.GetPrinterStatusAsync()).Response.State);
        await Assert.ThrowsAsync<ApiException>(() => api.PrintTextAsync(new TextPrintContextDTO { Text = "x" }));
    }

    [Fact]
    public async Task LocationsIdentitiesCertificatesAndQrPayments()
    {
        await api.SetGpsLocationAsync(new CashRegisterGpsLocationDTO { CashRegisterCode = Code, Location = new GeoCoordinatesDTO { Latitude = 48.1m, Longitude = 17.1m } });
        await api.SetOtherLocationAsync(new CashRegisterOtherLocationDTO { CashRegisterCode = Code, Location = new OtherLocationDTO { Value = "Trh" } });
        // Three locations are set one after another; the current location must be this last one,
        // carrying its external id "loc".
        var street = (await api.SetPhysicalAddressLocationAsync(new CashRegisterPhysicalAddressLocationDTO { CashRegisterCode = Code, Location = new PhysicalAddressDTO { StreetName = "Hlavná", PropertyRegistrationNumber = 12 } }, "loc")).Response;
        Assert.True(street.IsSuccessful);
        var current = Assert.Single((await api.GetCurrentLocationAsync(Code)).Response);
        Assert.Equal("loc", current.Request!.ExternalId);
        // The location data is deserialized into the concrete physical-address DTO, not a base
        // type.
        Assert.Equal("Hlavná", Assert.IsType<CashRegisterPhysicalAddressLocationDTO>(current.Request.Data).Location!.StreetName);

        await api.CreateIdentityAsync(new IdentityDTO { Dic = "2020000000", OrganizationUnit = new OrganizationUnitDTO { CashRegisterCode = Code } });
        Assert.Equal("2020000000", (await api.GetIdentityAsync(Code)).Response.Dic);
        Assert.Single((await api.GetIdentitiesAsync()).Response);

        Assert.False((await api.GetLatestCertificateAsync(Code)).Response.IsExpired);
        Assert.Single((await api.GetCertificatesAsync(Code)).Response);
        // The service refuses this certificate data, and the refusal surfaces as `ApiException`.
        await Assert.ThrowsAsync<ApiException>(() => api.UploadCertificateAsync(new CertificateDTO { Data = "bm30KOOlM2WwiR==", Password = "x" }));
        // With an expiry date of yesterday, the latest certificate reports itself expired, and no
        // valid certificate remains, so that call returns null.
        service.CertificateExpiration = DateTime.Now.AddDays(-1);
        Assert.True((await api.GetLatestCertificateAsync()).Response.IsExpired);
        Assert.Null((await api.GetLatestValidCertificateAsync(Code)).Response);

        // The payment id returned here is used for the status, render and notice calls that
        // follow.
        var qr = (await api.CreateQrPaymentAsync(new QrPaymentRequestDTO { CashRegisterCode = Code, Amount = 4.2m })).Response;
        Assert.Equal(QrPaymentStatus.Pending, (await api.GetQrPaymentStatusAsync(qr.Id!)).Response.Status);
        Assert.True((await api.RenderQrCodeAsync(qr.Id!, new QrPaymentRenderRequestDTO())).Response);
        Assert.True((await api.PrintNonDeliveryNoticeAsync(qr.Id!)).Response.Printed);
    }

    [Fact]
    public async Task ServiceState_HealthProductStorageLogsAndLicence()
    {
        // A successful health check sets `IsConnected` and records the time of the last successful
        // connection.
        Assert.True(await api.CheckHealthAsync());
        Assert.True(api.IsConnected);
        Assert.NotNull(api.LastSuccessfulConnection);
        Assert.Equal("1.0.0", (await api.GetProductInfoAsync()).Response.Version);
        Assert.Equal("PPEKK-STANDIN-1", (await api.GetPpekKProductInfoAsync()).Response.Id);
        Assert.Equal(InternetConnectionState.Up, (await api.GetConnectivityMonitorStatusAsync()).Response.State);
        Assert.True((await api.GetIndexTableStatusAsync()).Response.IsValid);
        Assert.Equal(IndexTableRestorationMode.Full, (await api.RestoreIndexTableAsync()).Response.Mode);
        // Total capacity minus the service's used bytes must equal 900000.
        Assert.Equal(900_000, (await api.GetStorageInfoAsync()).Response.Capacity.Total - service.StorageUsed);
        Assert.Equal(DeviceType.SerialPort, Assert.Single((await api.GetStorageDevicesAsync()).Response.Devices).Type);
        // No receipts are registered in this test, so the last number in storage is 0.
        Assert.Equal(0, (await api.GetLastReceiptNumberFromStorageAsync(Code)).Response.ReceiptNumber);
        Assert.True((await api.RestartSystemAsync()).Response.Restarting);
        Assert.False((await api.VerifyLicenseAsync()).Response.IsValid);

        // Each log format is fetched separately: plain text with its content type, JSON that
        // starts as an array, and a ZIP archive holding a single file.
        var text = (await api.GetLogsAsync(LogFormat.Text)).Response;
        Assert.Equal("text/plain", text.ContentType);
        Assert.Contains("Portos eKasa stand-in", text.Text);
        Assert.StartsWith("[", (await api.GetLogsAsync(LogFormat.Json)).Response.Text);
        using var zip = new ZipArchive(new MemoryStream((await api.GetLogsAsync(LogFormat.Zip)).Response.Data));
        Assert.Equal("portos.log", Assert.Single(zip.Entries).Name);
    }

    [Fact]
    public async Task ErrorAnswers_BecomeApiExceptionWithProblem()
    {
        // Only the next request fails, with HTTP 400, error code -123 and the given title; the
        // client turns the problem body into `ApiException` fields.
        service.FailNextRequest(400, -123, "Zlý doklad");
        var ex = await Assert.ThrowsAsync<ApiException>(() => api.RegisterCashRegisterReceiptAsync(Receipt()));
        Assert.Equal(400, ex.StatusCode);
        Assert.Equal(-123, ex.CodeNumber);
        Assert.Equal("Zlý doklad", ex.Problem!.Title);
        Assert.False(ex.IsLicenseVerificationInProgress);

        // While licence verification is in progress, API calls throw with
        // `IsLicenseVerificationInProgress` set. The health check returns false instead of
        // throwing.
        service.LicenseVerificationInProgress = true;
        Assert.True((await Assert.ThrowsAsync<ApiException>(() => api.GetStorageInfoAsync())).IsLicenseVerificationInProgress);
        Assert.False(await api.CheckHealthAsync());
    }

    [Fact]
    public async Task RefusedConnection_IsTriedAgainByThePolicy()
    {
        // Port 0 makes the OS pick a free port; the listener is stopped at once, so connections to
        // that port are refused until the service is started on it below.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Retrying up to 10 times with 200 ms between attempts keeps the call alive for about 2
        // seconds, long enough to outlast the 300 ms wait before the service starts.
        using var client = new PortosApi(new ConfigPortos { ServiceUrl = $"http://127.0.0.1:{port}" }, new RetryPolicy { MaxRetries = 10, Delay = TimeSpan.FromMilliseconds(200) });
        using var once = new PortosApi(new ConfigPortos { ServiceUrl = $"http://127.0.0.1:{port}" });

        // Without a retry policy, the refused connection surfaces as `HttpRequestException` and
        // the client stays disconnected.
        await Assert.ThrowsAsync<HttpRequestException>(() => once.GetProductInfoAsync());
        Assert.False(once.IsConnected);
        // The call is started but not awaited, so its retries are still running while the service
        // is brought up on the same port.
        var call = client.GetProductInfoAsync();
        await Task.Delay(300);
        await using var late = await PortosServiceStandIn.StartAsync(port);

        Assert.Equal("1.0.0", (await call).Response.Version);
        Assert.True(client.IsConnected);
    }

    [Fact]
    public void Tokens_RoundTripThroughTheParser()
    {
        var text = TextToken.Create("Ďakujeme", TextFormats.Bold | TextFormats.DoubleHeight, TextAlignment.Center);
        Assert.Equal("\u001Atext\u001Econtent\u001FĎakujeme\u001Eformat\u001F9\u001Ealignment\u001Fcenter\u001A", text.ToString());
        // With only content given, the format and alignment fields are left out.
        Assert.Equal("\u001Atext\u001Econtent\u001Fx\u001A", TextToken.Create("x").ToString());

        // Parsing a serialized token yields the concrete token type with the same values, for
        // text, QR, barcode, logo and page break tokens.
        var parsed = (TextTextToken)TokenHelper.Parse(text.ToString());
        Assert.Equal(("Ďakujeme", TextFormats.Bold | TextFormats.DoubleHeight, TextAlignment.Center), (parsed.Content, parsed.Format, parsed.Alignment));
        var qr = (QrToken)TokenHelper.Parse(TextToken.CreateQr("https://x.sk").ToString());
        Assert.Equal("https://x.sk", qr.Content);
        var barcode = (BarcodeToken)TokenHelper.Parse(TextToken.CreateBarcode("123", BarcodeType.Code128, HriPosition.Below, 80, BarcodeElementWidth.Thin).ToString());
        Assert.Equal((BarcodeType.Code128, HriPosition.Below, 80, BarcodeElementWidth.Thin), (barcode.BarcodeType, barcode.HriPosition, barcode.Height, barcode.ElementWidth));
        Assert.IsType<LogoToken>(TokenHelper.Parse(new LogoToken().ToString()));
        Assert.IsType<PageBreakToken>(TokenHelper.Parse(new PageBreakToken().ToString()));
    }

    [Fact]
    public void TokenParser_RefusesBadTokens()
    {
        Assert.Throws<ArgumentNullException>(() => TokenHelper.Parse(""));
        Assert.Throws<ArgumentException>(() => TokenHelper.Parse("text\u001Econtent\u001Fx"));
        Assert.Throws<ArgumentException>(() => TokenHelper.Parse("\u001Avideo\u001A"));
        Assert.Throws<ArgumentException>(() => TokenHelper.Parse("\u001Atext\u001Eformat\u001F1\u001A"));
        Assert.Throws<ArgumentException>(() => TokenHelper.Parse("\u001Abarcode\u001Econtent\u001F1\u001A"));
    }
}
