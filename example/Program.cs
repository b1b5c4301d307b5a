// One short example per part: each verb does the host's part and hands the rest to the project's code.
using System.Globalization;
using OfflineQRCodeDisplayLib;
using System.Text;
using Stubs.Devices.Broker;
using Stubs.Devices.Woyou;
using Wrap.Device;
using Wrap.Devices.PayZenvafen;
using Wrap.Droid.Services;

var verb = args.Length > 0 ? args[0] : "";
var rest = args.Skip(1).ToArray();
switch (verb)
{
    case "paybysquare" when rest.Length >= 3:
        {
            var sequence = PayBySquareUtil.BuildPayBySquarePayload(rest[0], Amount(rest[1]), rest[2], out var warnings, variableSymbol: rest.ElementAtOrDefault(3));
            var bsqr = PayBySquareUtil.EncodePayBySquareToBsqr(sequence);
            Console.WriteLine($"sequence: {sequence.Replace("\t", "\\t")}");
            Console.Write(warnings);
            Console.WriteLine($"bsqr: {bsqr}");
            Console.WriteLine($"decoded: {PayBySquareUtil.DecodePayBySquare(bsqr).Replace("\t", "\\t")}");
            return 0;
        }
    case "payme" when rest.Length >= 3:
        {
            Console.WriteLine(PaymeLinkUtil.BuildPaymeLink(rest[0], Amount(rest[1]), rest[2], out var warnings, referencia: rest.ElementAtOrDefault(3)));
            Console.WriteLine(PaymeLinkUtil.BuildPaymeLink2(rest[0], Amount(rest[1]), rest[2], rest.ElementAtOrDefault(3) ?? "", out var warnings2));
            Console.Write(warnings + warnings2);
            return 0;
        }
    case "qrpage" when rest.Length >= 4:
        {
            var link = PaymeLinkUtil.BuildPaymeLink(rest[0], Amount(rest[1]), rest[2], out _);
            var html = PaymeHtml.BuildHtmlQRForDisplay(link, rest[0], Amount(rest[1]), rest[2], payBySquare: rest.ElementAtOrDefault(4));
            File.WriteAllText(rest[3], html);
            Console.WriteLine(Path.GetFullPath(rest[3]));
            return 0;
        }
    case "mqtt" when rest.Length >= 1:
        {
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
            var received = new TaskCompletionSource<TransactionStatusMessage>();
            client.TransactionStatusChanged += (_, message) => received.TrySetResult(message);
            await client.StartMQTTClient();
            while (!client.IsConnected)
                await Task.Delay(50);
            var status = rest.ElementAtOrDefault(1) ?? "Success";
            await broker.PublishAsync(client.TransactionBaseTopic + "payment", $"{{\"endToEndId\":\"{rest[0]}\",\"status\":\"{status}\"}}");
            Console.WriteLine($"received: {await received.Task.WaitAsync(TimeSpan.FromSeconds(10))}");
            await client.StopMQTTClient();
            return 0;
        }
    case "woyou" when rest.Length >= 1:
        {
            var device = new WoyouDeviceContext(new WoyouPrinterService());
            using var printer = new ZenvotraPrinterDroid();
            printer.Init(device);
            printer.SendData(Encoding.UTF8.GetBytes(rest[0] + "\n").ToList());
            printer.DisplayText(rest.ElementAtOrDefault(1) ?? "", rest.ElementAtOrDefault(2) ?? "");
            Console.WriteLine($"printer {printer.Model} {printer.SerialNo} received: {BitConverter.ToString(device.PrinterService.Printed.ToArray())}");
            Console.WriteLine($"display shows: {string.Join(" | ", device.PrinterService.DisplayLines)}");
            Console.WriteLine($"printer status: {printer.GetStatus()}");
            return 0;
        }
    default:
        Console.Error.WriteLine("usage: paybysquare IBAN AMOUNT BENEFICIARY [VARIABLE-SYMBOL] | payme IBAN AMOUNT CREDITOR [REFERENCE]");
        Console.Error.WriteLine("       qrpage IBAN AMOUNT CREDITOR OUT.html [PAYBYSQUARE-TEXT] | mqtt END-TO-END-ID [STATUS]");
        Console.Error.WriteLine("       woyou TEXT [LINE1 LINE2]");
        return 2;
}

static decimal Amount(string text) => decimal.Parse(text, CultureInfo.InvariantCulture);
