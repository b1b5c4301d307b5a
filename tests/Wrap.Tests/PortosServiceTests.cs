/*
 * Drives the bill-level driver against a local service that each test starts fresh. The driver's
 * config sets the register code, banner and foot text, and it is initialized before every test.
 * Tests call driver methods such as `TestDevice`, `SendBill`, the cash and location operations,
 * and the display calls. They then inspect what the service recorded (receipt JSON, printed text),
 * what the driver wrote back onto the bill, and messages in the shared `GlobalSarah` message list
 * and log. Several tests change `config` or service switches partway through, and later steps rely
 * on those changes.
 */
using System.Diagnostics;
using Sarah;
using Stubs.Devices.Portos;
using Tools;
using Wrap.Devices.Portos;
using Wrap.Devices.Portos.Models;
using Wrap.Devices.Portos.Properties;
using Command = Sarah.Command;
using ItemType = Sarah.ItemType;

namespace Wrap.Tests;

public sealed class PortosServiceTests : IAsyncLifetime
{
    private const string Code = "88812345678900001";
    private PortosServiceStandIn service = null!;
    private ConfigPortos config = null!;
    /// <summary>
    /// Built from the same `config` instance the tests keep, so setting config properties during a
    /// test changes how the driver behaves.
    /// </summary>
    private PortosService driver = null!;

    public async Task InitializeAsync()
    {
        service = await PortosServiceStandIn.StartAsync();
        config = new ConfigPortos { ServiceUrl = service.Url, EKasaRegisterCode = Code, DocumentBanner = "Kaviareň u Jana", DocumentFoot = "Ďakujeme" };
        driver = new PortosService(config);
        driver.InitDriver();
    }

    public async Task DisposeAsync()
    {
        driver.Dispose();
        await service.DisposeAsync();
    }

    /// <summary>
    /// Takes a snapshot of the shared message list while holding a lock on that list, so it can be
    /// enumerated after the lock is released.
    /// </summary>
    private static string[] Messages()
    {
        lock (GlobalSarah.Messages)
            return GlobalSarah.Messages.ToArray();
    }

    /// <summary>
    /// Builds a fiscal bill with one "Tovar" item at 23% VAT for each given quantity and unit
    /// price. No payments are added.
    /// </summary>
    private static Bill Fiscal(params (decimal Quantity, decimal UnitPrice)[] items)
    {
        var bill = new Bill { EKasaData = EKasaData.Empty };
        foreach (var (quantity, unitPrice) in items)
            bill.AddItem("Tovar", quantity, unitPrice, 2, new Dph(23));
        return bill;
    }

    [Fact]
    public void TestDevice_ChecksStorageRegisterCodeCertificateAndPrinter()
    {
        Assert.True(driver.TestDevice(1));
        Assert.Equal("CHDU stand-in", driver.GetInfoEKasa().Name);

        // A certificate expiring in 10 days, with 990000 bytes of storage used, gives warnings,
        // but the test still passes.
        service.CertificateExpiration = DateTime.Now.AddDays(10);
        service.StorageUsed = 990_000;
        Assert.True(driver.TestDevice(1));
        // Time passes between setting the expiry and checking it, so the remaining days may come
        // out as 9 or 10.
        Assert.Contains(Messages(), m => m.Contains(string.Format(PortosResources.PortosCertExpiresInDays, 9)) || m.Contains(string.Format(PortosResources.PortosCertExpiresInDays, 10)));
        // The free share is formatted with the current culture's decimal separator, so either
        // "1.00" or "1,00" is accepted.
        Assert.Contains(Messages(), m => m.Contains(string.Format(PortosResources.PortosChduLowSpace, "1.00")) || m.Contains(string.Format(PortosResources.PortosChduLowSpace, "1,00")));

        service.CertificateExpiration = DateTime.Now.AddDays(-1);
        // Only the first 20 characters of the resource text are compared; the rest of the message
        // is not checked.
        Assert.StartsWith(PortosResources.PortosCertExpired[..20], Assert.Throws<MessageException>(() => driver.TestDevice(1)).Message);
        service.CertificateExpiration = null;
        // With no certificate at all, the message names the register code.
        Assert.Equal(string.Format(PortosResources.PortosCertNotFound, Code), Assert.Throws<MessageException>(() => driver.TestDevice(1)).Message);
        service.CertificateExpiration = DateTime.Now.AddYears(1);
        service.PrinterState = "Error";
        Assert.StartsWith(PortosResources.PortosPrinterCheckState[..20], Assert.Throws<MessageException>(() => driver.TestDevice(1)).Message);
        // With printer checking turned off, an Error printer no longer fails the test. The setting
        // stays off for the read-only storage check below.
        config.ControlPrinterState = false;
        Assert.True(driver.TestDevice(1));
        service.StorageReadOnly = true;
        Assert.Equal(PortosResources.PortosChduReadOnly, Assert.Throws<MessageException>(() => driver.TestDevice(1)).Message);
        service.StorageReadOnly = false;
        // An empty register code is reported with its own message.
        config.EKasaRegisterCode = "";
        Assert.Equal(PortosResources.PortosNoRegisterCode, Assert.Throws<MessageException>(() => driver.TestDevice(1)).Message);
    }

    [Fact]
    public async Task TestDevice_WaitsWhileTheServiceVerifiesItsLicence()
    {
        // The driver retries every second, for at most 20 seconds, while the service reports
        // licence verification in progress.
        config.StartupProbeIntervalSeconds = 1;
        config.StartupWaitMaxSeconds = 20;
        service.LicenseVerificationInProgress = true;
        var test = Task.Run(() => driver.TestDevice(1));
        // After 1.5 seconds the test is still waiting, which shows the driver retries instead of
        // failing.
        await Task.Delay(1500);
        Assert.False(test.IsCompleted);

        service.LicenseVerificationInProgress = false;

        Assert.True(await test.WaitAsync(TimeSpan.FromSeconds(10)));
        // Each wait is logged with the service's message and code -503.
        var log = GlobalSarah.ServerManager.Log;
        lock (log)
            Assert.Contains(log, l => l.Contains("License verification is in progress.") && l.Contains("code=-503"));

        // With no wait allowed, the in-progress answer is thrown straight away as `ApiException`.
        config.StartupWaitMaxSeconds = 0;
        service.LicenseVerificationInProgress = true;
        Assert.True(Assert.Throws<ApiException>(() => driver.TestDevice(1)).IsLicenseVerificationInProgress);
    }

    [Fact]
    public void SendBill_FiscalBill_SendsItemsPaymentsHeaderAndFooter()
    {
        // The bill total is 4.00 − 1.50 − 0.30 − 1.00 + 2.00 + 1.00 = 4.20; the rounding of −0.01
        // brings it to 4.19. The Card payment covers 2.00, and the driver adds the remaining 2.19
        // as a cash payment.
        var bill = new Bill { EKasaData = EKasaData.Empty, RoundingTotal = { PaymentValue = -0.01m } };
        bill.BillItems.Add(new BillItem { Name = "Zákusok dňa s dlhým názvom, ktorý sa nezmestí na riadok", ItemType = ItemType.Banner });
        bill.BillItems.Add(new BillItem { Name = "Káva", Quantity = 2, UnitPrice = 2.00m, Price = 4.00m, Dph = new Dph(23), DiscountItem = new DiscountItem { discount = 20, dph = 23, discountCash = 0.50m } });
        bill.BillItems.Add(new BillItem { Name = "Vrátený čaj", Quantity = -1, UnitPrice = 1.50m, Price = -1.50m, Dph = new Dph(23), CanceledLink = "O-ABC" });
        bill.BillItems.Add(new BillItem { Name = "Fľaša", Quantity = -2, UnitPrice = 0.15m, Price = -0.30m, Dph = new Dph(0), ReturnableContainer = true });
        bill.BillItems.Add(new BillItem { Name = "Poukaz", Quantity = -1, UnitPrice = 1.00m, Price = -1.00m, Dph = new Dph(23), ItemIsCoupon = true, CouponNo = "V1" });
        bill.BillItems.Add(new BillItem { Name = "Starožitnosť", Quantity = 1, UnitPrice = 2.00m, Price = 2.00m, Dph = new Dph(0), VATExcludeReason = VATExcludeType.UsedGood, VATLink = "SK2020000000", VATLinkType = CustomerIDType.Default });
        bill.BillItems.Add(new BillItem { Name = "Predajca", Quantity = 1, UnitPrice = 1.00m, Price = 1.00m, Dph = new Dph(23), VATLink = "2020000000", VATLinkType = CustomerIDType.DIC });
        bill.BillItems.Add(new BillItem { ItemType = ItemType.End });
        bill.BillItems.Add(new BillItem { Name = "Vrátenie do 14 dní", ItemType = ItemType.Banner });
        bill.Payments.Add(new Bill.Payment { MediumOfPayment = MediumOfPayment.Card, PaymentValue = 2.00m });

        Assert.True(driver.SendBill(bill));

        var data = Assert.Single(service.Receipts);
        var items = data["items"]!.AsArray();
        // Banner and end items send no receipt line. The discounted coffee becomes a positive line
        // followed by a discount line.
        Assert.Equal(new[] { "Positive", "Discount", "Returned", "ReturnedContainer", "Voucher", "Positive", "Positive" }, items.Select(i => (string)i!["type"]!));
        // The coffee is sent before its discount: 4.00 plus the 20% discount of 1.00 gives 5.00,
        // which is 2.50 each for 2 pieces. The discount line then carries −1.00.
        Assert.Equal((2.50m, 5.00m), ((decimal)items[0]!["unitPrice"]!, (decimal)items[0]!["price"]!));
        Assert.Equal(-1.00m, (decimal)items[1]!["price"]!);
        Assert.Contains("Zľava", (string)items[1]!["name"]!);
        // For returned, container and voucher items, the negative quantity becomes a positive
        // amount, and the sign moves to the unit price: −1 × 1.50 is sent as 1 × −1.50.
        Assert.Equal(("O-ABC", -1.50m, 1m, -1.50m), ((string)items[2]!["referenceReceiptId"]!, (decimal)items[2]!["unitPrice"]!, (decimal)items[2]!["quantity"]!["amount"]!, (decimal)items[2]!["price"]!));
        // The returnable container is sent without a VAT rate.
        Assert.Null(items[3]!["vatRate"]);
        Assert.Equal((-0.15m, 2m), ((decimal)items[3]!["unitPrice"]!, (decimal)items[3]!["quantity"]!["amount"]!));
        Assert.Equal(("V1", -1.00m, 1m), ((string)items[4]!["voucherNumber"]!, (decimal)items[4]!["unitPrice"]!, (decimal)items[4]!["quantity"]!["amount"]!));
        // A `VATLink` of type Default is sent as an ICDPH seller; a link of type DIC keeps the DIC
        // type.
        Assert.Equal(("UsedGood", "ICDPH"), ((string)items[5]!["specialRegulation"]!, (string)items[5]!["seller"]!["type"]!));
        Assert.Equal("DIC", (string)items[6]!["seller"]!["type"]!);
        var payments = data["payments"]!.AsArray().Select(p => ((string)p!["name"]!, (decimal)p["amount"]!));
        Assert.Equal(new[] { ("Platobná karta", 2.00m), ("Hotovosť", 2.19m) }, payments);
        Assert.Equal(-0.01m, (decimal)data["roundingAmount"]!);

        // Banner items before the End item go into the header after a CRLF and the configured
        // banner. Banner items after End go into the footer, ahead of the configured foot text.
        var header = (string)data["headerText"]!;
        Assert.StartsWith("\r\nKaviareň u Jana", header);
        // A banner line is split into text tokens of 42 characters, even in the middle of a word.
        Assert.Contains(TextToken.Create("Zákusok dňa s dlhým názvom, ktorý sa nezme").ToString(), header);
        Assert.Contains(TextToken.Create("stí na riadok").ToString(), header);
        Assert.Contains(TextToken.Create("Vrátenie do 14 dní").ToString(), (string)data["footerText"]!);
        Assert.EndsWith("Ďakujeme", (string)data["footerText"]!);

        // The driver copies the receipt number, id and OKP from the answer onto the bill, and adds
        // one PrintBill answer.
        Assert.Equal(1, bill.NewBillNo);
        Assert.StartsWith("O-", bill.EKasaData!.Id);
        Assert.Equal((string)data["okp"]!, bill.EKasaData.OKP);
        var answer = Assert.Single(bill.ReturnedAnswerCollection!);
        Assert.Equal((1, Command.PrintBill), (answer.BillNo, answer.Command));
    }

    [Fact]
    public void SendBill_ParagonInvoiceAndInvoiceParagon()
    {
        var paragon = Fiscal((1, 3m));
        // A bill carrying a paragon number and date is registered as a Paragon receipt; the number
        // "12" is sent as 12. A null `RoundingTotal` is accepted.
        paragon.EKasaData!.cisloParagon = "12";
        paragon.EKasaData.datumParagon = new DateTime(2026, 12, 1, 10, 0, 0);
        paragon.RoundingTotal = null!;
        Assert.True(driver.SendBill(paragon));

        // An invoice bill is registered as an Invoice receipt, using the item's `DocumentLink` as
        // the invoice number and its total as the amount.
        var invoice = new Bill { EKasaData = EKasaData.Empty, BillType = BillType.Invoice };
        invoice.BillItems.Add(new BillItem { Name = "Úhrada", Quantity = 1, UnitPrice = 10m, Price = 10m, DocumentLink = "FV-7" });
        invoice.Payments.Add(new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = 10m });
        driver.SendBill(invoice);
        // The same invoice with ParagonFolled data and number 13 is registered as an
        // InvoiceParagon receipt.
        invoice.EKasaData = new EKasaData(EKasaSaleMode.ParagonFolled, "13", null, null) { datumParagon = DateTime.Today };
        driver.SendBill(invoice);

        var receipts = service.Receipts;
        Assert.Equal(new[] { "Paragon", "Invoice", "InvoiceParagon" }, receipts.Select(r => (string)r["receiptType"]!));
        Assert.Equal(12, (int)receipts[0]["paragonNumber"]!);
        Assert.Equal(("FV-7", 10m), ((string)receipts[1]["invoiceNumber"]!, (decimal)receipts[1]["amount"]!));
        Assert.Equal(13, (int)receipts[2]["paragonNumber"]!);
        // This is the third registration in this test, so it gets number 3.
        Assert.Equal(3, invoice.NewBillNo);
    }

    [Fact]
    public void SendBill_RefusesSurchargeAndPaymentsMismatch()
    {
        var surcharge = Fiscal((1, 3m));
        surcharge.BillItems[0].ItemIsSurcharge = true;
        // A surcharge item is rejected with the generic "function not supported" message.
        Assert.Equal(string.Format(Sarah.Properties.Resources.DeviceNotSupportFunction, PortosResources.PortosSurcharge), Assert.Throws<MessageException>(() => driver.SendBill(surcharge)).Message);

        // The item totals 3 but the payment is 2.
        var mismatch = Fiscal((1, 3m));
        mismatch.Payments.Add(new Bill.Payment { MediumOfPayment = MediumOfPayment.Card, PaymentValue = 2m });
        // With this option on, the mismatch is an Error and nothing is sent. With it off, the bill
        // is sent and a warning names the payment sum of 2.
        config.DeniedTotalPriceWithPaymentsDiff2 = true;
        var ex = Assert.Throws<MessageException>(() => driver.SendBill(mismatch));
        Assert.Equal(TraceEventType.Error, ex.EventType);
        Assert.Empty(service.Receipts);

        config.DeniedTotalPriceWithPaymentsDiff2 = false;
        Assert.True(driver.SendBill(mismatch));
        Assert.Contains(Messages(), m => m.Contains("nezodpovedá súčtu platieb 2"));
    }

    [Fact]
    public void SendBill_RecoversTheReceiptByGuidWhenTheAnswerIsLost()
    {
        var bill = Fiscal((2, 1.25m));
        // The service registers the receipt but the answer is lost. The driver still ends up with
        // the receipt's number and id, and marks its answer as Warning.
        service.FailNextRequest(500, -1, "Spojenie prerušené", answerLost: true);

        Assert.True(driver.SendBill(bill));

        Assert.Equal(1, bill.NewBillNo);
        Assert.StartsWith("O-", bill.EKasaData!.Id);
        Assert.Equal(TraceEventType.Warning, bill.ReturnedAnswerCollection![0].EventType);
    }

    [Fact]
    public void SendBill_NonFiscal_PrintsTokensOncePlusCopies()
    {
        // A non-fiscal bill is printed as text tokens instead of being registered. One copy means
        // two prints in total, each ending with the bold footer token.
        var bill = Fiscal((1, 2m));
        bill.NonFiscal = true;
        bill.CountOfCopies = 1;
        bill.FooterLines = new List<TextItem> { new("Objednávka 42", new FontAttribute { Bold = true }) };

        Assert.True(driver.SendBill(bill));

        Assert.Equal(2, service.Printed.Count);
        Assert.All(service.Printed, p => Assert.Contains(TextToken.Create("Objednávka 42", TextFormats.Bold).ToString(), p));
        Assert.Contains(TextToken.Create("Tovar").ToString(), service.Printed[0]);
        Assert.Empty(service.Receipts);
    }

    [Fact]
    public async Task CashInOut_CopiesLocationAndServiceCalls()
    {
        // Deposit and withdrawal get document numbers 1 and 2. The deposit header holds its text
        // as a bold, double-height token.
        var cashIn = driver.CashIn(50m, "Vklad", MediumOfPayment.Cash);
        var cashOut = driver.CashOut(20m, "Výber", MediumOfPayment.Cash);
        Assert.Equal((1, 2), (cashIn.DocumentNo, cashOut.DocumentNo));
        Assert.StartsWith("O-", cashIn.EKasaData!.Id);
        var receipts = service.Receipts;
        Assert.Equal(new[] { "Deposit", "Withdraw" }, receipts.Select(r => (string)r["receiptType"]!));
        Assert.Contains(TextToken.Create("Vklad", TextFormats.Bold | TextFormats.DoubleHeight).ToString(), (string)receipts[0]["headerText"]!);

        Assert.Equal(2, driver.GetLastBillNo());
        Assert.True(driver.CopyLastBill());
        Assert.True(driver.PrintCopyDocument(DocumentType.Bill, DateTime.Now, 1));
        // The copy of bill 1 is the deposit, so the printed text starts with the copy heading and
        // "Deposit č. 1".
        Assert.StartsWith("KÓPIA\nDeposit č. 1", service.Printed[^1]);

        using var api = new PortosApi(new ConfigPortos { ServiceUrl = service.Url });
        // Each location kind is registered through the driver, then read back through a separate
        // client. The current location must be the DTO type for that kind.
        foreach (var (location, registered) in new (EKasaLocation, Type)[]
        {
            (new EKasaLocation { Type = EKasaLocationType.GpsLocation, Latitude = 48.14m, Longitude = 17.1m }, typeof(CashRegisterGpsLocationDTO)),
            (new EKasaLocation { Type = EKasaLocationType.StreetLocation, StreetName = "Hlavná", BuildingNumber = "1", PropertyRegNumber = "123", Municipality = "Bratislava", PostalCode = "81101" }, typeof(CashRegisterPhysicalAddressLocationDTO)),
            (new EKasaLocation { Type = EKasaLocationType.OtherLocation, Description = "Trh" }, typeof(CashRegisterOtherLocationDTO)),
        })
        {
            Assert.Equal(1, driver.EKasaRegisterLocation(location).DocumentNo);
            var current = Assert.Single((await api.GetCurrentLocationAsync(config.EKasaRegisterCode)).Response).Request!.Data;
            Assert.IsType(registered, current);
        }

        Assert.Equal(89, driver.GetJournalMemoryState().BinaryMemoryState); // 101024 of 1000000 used
        service.Offline = true;
        Assert.True(driver.SendBill(Fiscal((1, 1m))));
        Assert.Equal(1, driver.GetUnprocessedRequestsCount());
        service.Offline = false;
        Assert.True(driver.SendDataNow());
        // Queued requests are processed in the background after `SendDataNow`, so the count is
        // polled every 100 ms for up to about 5 seconds.
        for (var i = 0; i < 50 && driver.GetUnprocessedRequestsCount() > 0; i++)
            Thread.Sleep(100);
        Assert.Equal(0, driver.GetUnprocessedRequestsCount());
        Assert.True(driver.OpenCashDrawer());
        Assert.True(driver.TestPrinter());
        Assert.True(driver.TestPrinterText());
        // The printer text test prints a line that states its 42-character width.
        Assert.Contains("42 znakov", service.Printed[^1]);
        service.PrinterState = "Error";
        // With the printer in Error, `TestPrinter` returns false instead of throwing.
        Assert.False(driver.TestPrinter());
    }

    [Fact]
    public void Display_ForwardsToTheHostsExternalDisplays()
    {
        var display = new RecordingDisplay();
        // A random code keeps this display separate from other entries in the shared static
        // display dictionary.
        var code = Guid.NewGuid().ToString();
        GlobalSarah.ExternalDisplays[code] = display;
        config.ExternDisplayCodes.Add(code);

        driver.DisplayText(1, "Spolu 5,00");
        driver.DisplayClear();
        driver.DisplayRunDemo();
        driver.DisplayHtml("<b>OK</b>");
        // The expected list has no "data" entry, so a null `DisplayData` never reaches the
        // display.
        driver.DisplayData(null!);

        Assert.Equal(new[] { "text 1 Spolu 5,00", "clear", "demo", "html <b>OK</b>" }, display.Calls);
    }

    private sealed class RecordingDisplay : IExternalDisplay
    {
        public List<string> Calls { get; } = new();
        public void DisplayRunDemo() => Calls.Add("demo");
        public void DisplayText(int position, string text) => Calls.Add($"text {position} {text}");
        public void DisplayClear() => Calls.Add("clear");
        public void DisplayData(DisplayData data) => Calls.Add("data");
        public void DisplayBill(Bill? bill, DisplayOperation operation) => Calls.Add("bill");
        public void DisplayHtml(string htmlData) => Calls.Add($"html {htmlData}");
    }
}
