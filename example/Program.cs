// One short example per part: each verb does the host's part and hands the rest to the project's code.
using System.Globalization;
using OfflineQRCodeDisplayLib;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using EkasaAuth;
using EkasaIdentity;
using Microsoft.Maui.Controls;
using Sarah;
using Stubs.Devices.Maui;
using Stubs.Devices.Portos;
using Wrap.Devices.Portos;
using Wrap.Devices.Portos.Models;
using Stubs.Devices.Broker;
using Stubs.Devices.Woyou;
using Wrap.Device;
using Wrap.Devices.PayZenvafen;
using Wrap.Droid.Services;
using Wrap.Views;

// The first argument picks the example; with no arguments the verb is empty and falls through to
// the usage text in the default case.
var verb = args.Length > 0 ? args[0] : "";
// Everything after the verb. Each case's `when` guard counts only these, so too few of them also
// ends in the usage text with exit code 2.
var rest = args.Skip(1).ToArray();
switch (verb)
{
    // Needs IBAN, amount and beneficiary. The optional variable symbol is rest[3], and
    // ElementAtOrDefault gives null when it is absent.
    case "paybysquare" when rest.Length >= 3:
        {
            var sequence = PayBySquareUtil.BuildPayBySquarePayload(rest[0], Amount(rest[1]), rest[2], out var warnings, variableSymbol: rest.ElementAtOrDefault(3));
            var bsqr = PayBySquareUtil.EncodePayBySquareToBsqr(sequence);
            // Tabs in the sequence are printed as a literal \t so that the whole sequence stays on
            // one line.
            Console.WriteLine($"sequence: {sequence.Replace("\t", "\\t")}");
            Console.Write(warnings);
            Console.WriteLine($"bsqr: {bsqr}");
            // Decodes the bsqr string just built, so it can be compared with the sequence printed
            // above.
            Console.WriteLine($"decoded: {PayBySquareUtil.DecodePayBySquare(bsqr).Replace("\t", "\\t")}");
            return 0;
        }
    case "payme" when rest.Length >= 3:
        {
            // Both link builders get the same arguments. The first takes the optional reference as
            // null when it is missing.
            Console.WriteLine(PaymeLinkUtil.BuildPaymeLink(rest[0], Amount(rest[1]), rest[2], out var warnings, referencia: rest.ElementAtOrDefault(3)));
            // The second builder takes the reference as a plain string, so a missing one is passed
            // as "".
            Console.WriteLine(PaymeLinkUtil.BuildPaymeLink2(rest[0], Amount(rest[1]), rest[2], rest.ElementAtOrDefault(3) ?? "", out var warnings2));
            Console.Write(warnings + warnings2);
            return 0;
        }
    case "qrpage" when rest.Length >= 4:
        {
            // The link's warnings are discarded here. rest[3] is the output file and rest[4] is
            // the optional pay-by-square text for the page.
            var link = PaymeLinkUtil.BuildPaymeLink(rest[0], Amount(rest[1]), rest[2], out _);
            var html = PaymeHtml.BuildHtmlQRForDisplay(link, rest[0], Amount(rest[1]), rest[2], payBySquare: rest.ElementAtOrDefault(4));
            File.WriteAllText(rest[3], html);
            Console.WriteLine(Path.GetFullPath(rest[3]));
            return 0;
        }
    case "mqtt" when rest.Length >= 1:
        {
            // Starts the stub broker on a free loopback port. It is stopped when this block ends.
            await using var broker = await PayZenvafenBroker.StartAsync();
            var config = new ConfigPayZenvafen
            {
                StoreID = "2020000000",
                DeviceORP = "88812345678900001",
                MQTTClientIdentifier = "example",
                MQTTHost = "127.0.0.1",
                MQTTPort = broker.Port,
                ClientCertPassword = "example",
            };
            config.ClientCertBase64 = broker.IssueClientPfxBase64(config.DeviceORP, config.ClientCertPassword);
            using var client = new PayZenvafenMQTTClient(config);
            // TrySetResult keeps only the first message; a second one is ignored instead of
            // throwing.
            var received = new TaskCompletionSource<TransactionStatusMessage>();
            client.TransactionStatusChanged += (_, message) => received.TrySetResult(message);
            await client.StartMQTTClient();
            // Polls every 50 ms until connected. A message published before the client is
            // connected would reach no one.
            while (!client.IsConnected)
                await Task.Delay(50);
            // The status defaults to "Success".
            var status = rest.ElementAtOrDefault(1) ?? "Success";
            await broker.PublishAsync(client.TransactionBaseTopic + "payment", $"{{\"endToEndId\":\"{rest[0]}\",\"status\":\"{status}\"}}");
            // Gives up with a TimeoutException if no message arrives within 10 seconds. The
            // message prints as its id and status.
            Console.WriteLine($"received: {await received.Task.WaitAsync(TimeSpan.FromSeconds(10))}");
            await client.StopMQTTClient();
            return 0;
        }
    case "woyou" when rest.Length >= 1:
        {
            var device = new WoyouDeviceContext(new WoyouPrinterService());
            using var printer = new ZenvotraPrinterDroid();
            printer.Init(device);
            // The text is sent as UTF-8 with a trailing newline.
            printer.SendData(Encoding.UTF8.GetBytes(rest[0] + "\n").ToList());
            printer.DisplayText(rest.ElementAtOrDefault(1) ?? "", rest.ElementAtOrDefault(2) ?? "");
            // The stub service's bytes are shown as dash-separated hex pairs. For example, "A"
            // prints as 41-0A.
            Console.WriteLine($"printer {printer.Model} {printer.SerialNo} received: {BitConverter.ToString(device.PrinterService.Printed.ToArray())}");
            Console.WriteLine($"display shows: {string.Join(" | ", device.PrinterService.DisplayLines)}");
            Console.WriteLine($"printer status: {printer.GetStatus()}");
            return 0;
        }
    // The XML file is either an identity document or an auth document; the root element decides
    // which.
    case "ekasa" when rest.Length >= 1:
        {
            using var reader = XmlReader.Create(rest[0]);
            var identitySerializer = new XmlSerializer(typeof(IdentityData));
            // CanDeserialize checks whether the root element fits IdentityData. Anything else is
            // read as AuthData, and Deserialize throws if it fits neither.
            if (identitySerializer.CanDeserialize(reader))
            {
                var identity = (IdentityData)identitySerializer.Deserialize(reader)!;
                var unit = identity.OrganizationUnit;
                Console.WriteLine($"DIČ {identity.Dic}, IČO {identity.Ico}, IČ DPH {identity.IcDph}: {identity.CorporateBodyFullName}");
                Console.WriteLine($"seat: {Address(identity.PhysicalAddress)}");
                Console.WriteLine($"unit: {unit?.OrganizationUnitName}, {Address(unit?.PhysicalAddress)}; cash register {unit?.CashRegisterCode} ({unit?.CashRegisterType})");
            }
            else
            {
                var auth = (AuthData)new XmlSerializer(typeof(AuthData)).Deserialize(reader)!;
                Console.WriteLine($"key store {auth.KeyStoreType}, alias {auth.CertificateAlias}, {auth.Data?.Length} characters of data");
            }
            return 0;
        }
    case "app":
        {
            HeadlessDispatcher.Install();
            var app = (IApplication)Wrap.MauiProgram.CreateMauiApp().Services.GetService(typeof(IApplication))!;
            // The window is created with a null activation state, and its page is expected to be
            // the Shell.
            var shell = (Shell)((Window)app.CreateWindow(null!)).Page!;
            Console.WriteLine($"opened on {shell.CurrentState.Location}");
            var layout = (Layout)((HomePage)shell.CurrentPage).Content;
            ((SwipeGestureRecognizer)layout.GestureRecognizers[0]).SendSwiped(layout, SwipeDirection.Right);
            // Gives the navigation started by the swipe time to finish before its location is
            // read.
            await Task.Delay(200);
            Console.WriteLine($"after a swipe right: {shell.CurrentState.Location}");
            foreach (var tile in new[] { "SignInTile", "SetupTile" })
            {
                // Returns to the home page before each tile, because the tiles are looked up on
                // the current page.
                await shell.GoToAsync("//HomePage");
                var home = (HomePage)shell.CurrentPage;
#pragma warning disable CS0618 // Frame is what the home page's tiles are
                var tap = (TapGestureRecognizer)home.FindByName<Frame>(tile).GestureRecognizers[0];
#pragma warning restore CS0618
                // SendTapped is not public, so it is invoked by reflection with the tile's view
                // and a null argument.
                typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
                    .Invoke(tap, new object?[] { home.FindByName<View>(tile), null });
                await Task.Delay(200);
                Console.WriteLine($"after a tap on {tile}: {shell.CurrentPage.GetType().Name} at {shell.CurrentState.Location}");
            }
            return 0;
        }
    case "portos-api" when rest.Length >= 1:
        {
            await using var service = await PortosServiceStandIn.StartAsync();
            using var api = new PortosApi(new ConfigPortos { ServiceUrl = service.Url });
            // One item of 2 × 2.50 = 5.00 at 23 % VAT, paid with 5.00 in cash.
            var receipt = new CashRegisterReceiptDTO
            {
                CashRegisterCode = rest[0],
                Items = { new ReceiptItemDTO { Type = ReceiptItemType.Positive, Name = "Káva", UnitPrice = 2.50m, Quantity = new QuantityDTO { Amount = 2, Unit = "ks" }, Price = 5.00m, VatRate = 23 } },
                Payments = new List<ReceiptPaymentDTO> { new() { Name = "Hotovosť", Amount = 5.00m } },
            };
            // A fresh external id, used again below to read the same receipt back.
            var externalId = Guid.NewGuid().ToString();
            // Only Response is used; the status code of the PortosData is not checked.
            var registered = (await api.RegisterCashRegisterReceiptAsync(receipt, externalId, PrinterType.Pos)).Response;
            Console.WriteLine($"registered: number {registered.Request?.Data?.ReceiptNumber}, OKP {registered.Request?.Data?.OKP}, eKasa id {registered.Response?.Data?.Id}");
            var found = (await api.GetReceiptDetailsByExternalIdAsync(rest[0], externalId)).Response;
            Console.WriteLine($"read back by external id: number {found.Request?.Data?.ReceiptNumber}, amount {found.Request?.Data?.Amount}");
            Console.WriteLine($"printer: {(await api.GetPrinterStatusAsync()).Response}");
            var storage = (await api.GetStorageInfoAsync()).Response;
            Console.WriteLine($"storage: {storage.Product.Name} {storage.Product.SerialNumber}, used {storage.Capacity.Used} of {storage.Capacity.Total}, read only {storage.IsReadOnly}");
            return 0;
        }
    case "portos":
        {
            await using var service = await PortosServiceStandIn.StartAsync();
            // Unlike the portos-api case, the cash register code is fixed here rather than taken
            // from the arguments.
            var config = new ConfigPortos { ServiceUrl = service.Url, EKasaRegisterCode = "88812345678900001" };
            using var driver = new PortosService(config);
            driver.InitDriver();
            Console.WriteLine($"test device: {driver.TestDevice(1)}");
            var bill = new Bill { EKasaData = EKasaData.Empty };
            bill.AddItem("Káva", 2, 2.50m, 2, new Dph(23));
            bill.AddItem("Minerálka", 1, 1.20m, 2, new Dph(23));
            bill.Payments.Add(new Bill.Payment { MediumOfPayment = MediumOfPayment.Card, PaymentValue = 5.00m });
            // The card and cash payments add up to 6.20.
            bill.Payments.Add(new Bill.Payment { MediumOfPayment = MediumOfPayment.Cash, PaymentValue = 1.20m });
            driver.SendBill(bill);
            // The bill's number, sale date and eKasa data are read only after SendBill.
            Console.WriteLine($"bill number {bill.NewBillNo} of {bill.NewBillSaleDate:g}, eKasa id {bill.EKasaData?.Id}, OKP {bill.EKasaData?.OKP}");
            var cashIn = driver.CashIn(50m, "Vklad do pokladnice", MediumOfPayment.Cash);
            Console.WriteLine($"cash in: document {cashIn.DocumentNo}, eKasa id {cashIn.EKasaData?.Id}");
            return 0;
        }
    // An unknown verb or too few arguments prints the usage and exits with 2.
    default:
        Console.Error.WriteLine("usage: paybysquare IBAN AMOUNT BENEFICIARY [VARIABLE-SYMBOL] | payme IBAN AMOUNT CREDITOR [REFERENCE]");
        Console.Error.WriteLine("       qrpage IBAN AMOUNT CREDITOR OUT.html [PAYBYSQUARE-TEXT] | mqtt END-TO-END-ID [STATUS]");
        Console.Error.WriteLine("       woyou TEXT [LINE1 LINE2] | ekasa FILE.xml | app | portos-api CASH-REGISTER-CODE | portos");
        return 2;
}

// A null address gives "". A missing delivery address leaves the postal code blank.
static string Address(PhysicalAddress? a) => a == null ? "" : $"{a.StreetName} {a.PropertyRegistrationNumber}/{a.BuildingNumber}, {a.DeliveryAddress?.PostalCode} {a.Municipality}, {a.Country}";

// Parsed with the invariant culture, so the decimal point must be a dot, as in 12.50; a comma is
// taken as a group separator.
static decimal Amount(string text) => decimal.Parse(text, CultureInfo.InvariantCulture);
