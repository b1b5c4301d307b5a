// Stand-in for the Portos eKasa fiscal service (a device service that can't be had): its REST API
// on 127.0.0.1, served by ASP.NET Core with plain real behaviour. Receipts get increasing numbers,
// an eKasa id and an OKP, and are stored and found by id and external id; a copy prints the stored
// receipt; storage, certificate and printer state live here; errors are answered as problem
// details; licence verification always refuses. A test sets the state through its own calls.
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Stubs.Devices.Portos;

public sealed class PortosServiceStandIn : IAsyncDisposable
{
    /// <summary>The code of the answer 503 while the licence is being verified.</summary>
    public const int LicenseVerificationInProgressCode = -503;

    /// <summary>The code of the answer 503 while the storage is read only.</summary>
    public const int StorageReadOnlyCode = -700;

    private readonly WebApplication app;
    private readonly object gate = new();
    private readonly List<JsonObject> receipts = new();
    private readonly List<JsonObject> locations = new();
    private readonly List<JsonObject> identities = new();
    private readonly Dictionary<string, JsonObject> qrPayments = new();
    private readonly Dictionary<string, long> lastNumbers = new();
    private (int Status, int Code, string Title, bool AnswerLost)? nextError;

    private PortosServiceStandIn(WebApplication app)
    {
        this.app = app;
    }

    public string Url { get; private set; } = string.Empty;

    public int Requests { get; private set; }

    /// <summary>What the printer printed: receipts, copies and texts, newest last.</summary>
    public List<string> Printed { get; } = new();

    public int DrawerOpenings { get; private set; }

    public string PrinterState { get; set; } = "Ready";

    public string PaperStatus { get; set; } = "Ready";

    public long StorageTotal { get; set; } = 1_000_000;

    public long StorageUsed { get; set; } = 100_000;

    public bool StorageReadOnly { get; set; }

    /// <summary>The signing certificate of the cash register; null when none is uploaded.</summary>
    public DateTime? CertificateExpiration { get; set; } = DateTime.Now.AddYears(1);

    /// <summary>While set, every call is answered 503 with <see cref="LicenseVerificationInProgressCode"/>.</summary>
    public bool LicenseVerificationInProgress { get; set; }

    /// <summary>While set, receipts are stored as unprocessed (offline) and sent when the queue is processed.</summary>
    public bool Offline { get; set; }

    /// <summary>
    /// The next call is answered with this problem; with <paramref name="answerLost"/> the call is
    /// carried out first and only its answer is lost.
    /// </summary>
    public void FailNextRequest(int status, int code, string title, bool answerLost = false)
    {
        lock (gate)
            nextError = (status, code, title, answerLost);
    }

    /// <summary>The data of the receipts registered so far, as the service stored them.</summary>
    public List<JsonObject> Receipts
    {
        get
        {
            lock (gate)
                return receipts.Select(r => r["data"]!.DeepClone().AsObject()).ToList();
        }
    }

    /// <summary>Starts the service on 127.0.0.1, on <paramref name="port"/> or a free one.</summary>
    public static async Task<PortosServiceStandIn> StartAsync(int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        var service = new PortosServiceStandIn(app);
        service.Map();
        await app.StartAsync().ConfigureAwait(false);
        service.Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return service;
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync().ConfigureAwait(false);
        await app.DisposeAsync().ConfigureAwait(false);
    }

    private void Map()
    {
        app.Use(async (context, next) =>
        {
            (int Status, int Code, string Title, bool AnswerLost)? error;
            lock (gate)
            {
                Requests++;
                error = nextError;
                nextError = null;
            }
            if (LicenseVerificationInProgress)
                error = (503, LicenseVerificationInProgressCode, "License verification is in progress.", false);
            if (error is { AnswerLost: true })
            {
                var answer = context.Response.Body;
                context.Response.Body = Stream.Null;
                await next(context).ConfigureAwait(false);
                context.Response.Body = answer;
                context.Response.Headers.Clear();
            }
            if (error is { } e)
            {
                await Problem(e.Status, e.Code, e.Title).ExecuteAsync(context).ConfigureAwait(false);
                return;
            }
            await next(context).ConfigureAwait(false);
        });

        const string receiptsPath = "/api/v1/requests/receipts";
        app.MapPost(receiptsPath, (JsonObject body) => Register(body, null));
        foreach (var (path, type) in new[] { ("cash_register", "CashRegister"), ("paragon", "Paragon"), ("invoice", "Invoice"), ("invoice_paragon", "InvoiceParagon"), ("invalid", "Invalid"), ("deposit", "Deposit"), ("withdraw", "Withdraw") })
            app.MapPost($"{receiptsPath}/{path}", (JsonObject body) => Register(body, type));
        app.MapGet(receiptsPath, (HttpRequest request) => Json(new JsonArray(Page(Find(request).Where(r => Query(request, "status") is not { } status || status == (r["isSuccessful"] is null ? "Unprocessed" : "Processed")), request)
            .Select(r => (JsonNode)Result(r)).ToArray())));
        app.MapPost($"{receiptsPath}/print_copy", (HttpRequest request) =>
        {
            var receipt = Find(request).LastOrDefault();
            if (receipt == null)
                return Problem(404, -404, "Receipt not found.");
            if (PrinterState != "Ready")
                return Problem(503, -600, "Printer is not ready.");
            Print("KÓPIA\n" + ReceiptText(receipt));
            return Json(new JsonObject { ["printed"] = true });
        });
        app.MapGet($"{receiptsPath}/next_number", (string cashRegisterCode) =>
        {
            lock (gate)
                return Json(new JsonObject { ["receiptNumber"] = lastNumbers.GetValueOrDefault(cashRegisterCode) + 1 });
        });
        app.MapGet($"{receiptsPath}/receipt", (HttpRequest request) =>
        {
            var receipt = Find(request).LastOrDefault();
            if (receipt == null)
                return Problem(404, -404, "Receipt not found.");
            if (request.Query.ContainsKey("id"))
                return Json(RequestDetails(receipt));
            return Json(Result(receipt));
        });

        app.MapPost("/api/v1/requests/locations", (JsonObject body) =>
        {
            if (body["data"] is not JsonObject data || string.IsNullOrEmpty((string?)data["cashRegisterCode"]))
                return Problem(400, -400, "The location has no cash register code.");
            var location = new JsonObject { ["request"] = body.DeepClone(), ["response"] = new JsonObject { ["processDate"] = DateTime.Now }, ["isSuccessful"] = true, ["cashRegisterCode"] = data["cashRegisterCode"]?.DeepClone() };
            lock (gate)
                locations.Add(location);
            return Json(location);
        });
        app.MapGet("/api/v1/requests/locations/current", (string? cashRegisterCode) =>
        {
            lock (gate)
                return Json(new JsonArray(locations.Where(l => cashRegisterCode == null || (string?)l["cashRegisterCode"] == cashRegisterCode).TakeLast(1).Select(l => l.DeepClone()).ToArray()));
        });

        app.MapGet("/api/v1/identities", () => { lock (gate) return Json(new JsonArray(identities.Select(i => i.DeepClone()).ToArray())); });
        app.MapPost("/api/v1/identities", (JsonObject identity) => { lock (gate) identities.Add(identity); return Json(identity); });
        app.MapGet("/api/v1/identities/{code}", (string code) =>
        {
            lock (gate)
            {
                var identity = identities.FirstOrDefault(i => (string?)i["organizationUnit"]?["cashRegisterCode"] == code);
                return identity == null ? Problem(404, -404, "Identity not found.") : Json(identity);
            }
        });

        app.MapGet("/api/v1/printers/status", () => Json(new JsonObject { ["state"] = PrinterState, ["paperStatus"] = PaperStatus }));
        app.MapPost("/api/v1/printers/print", (JsonObject body) =>
        {
            if (PrinterState != "Ready")
                return Problem(503, -600, "Printer is not ready.");
            Print((string?)body["text"] ?? string.Empty);
            return Json(new JsonObject { ["printed"] = true });
        });
        app.MapPost("/api/v1/printers/open_drawer", () => { DrawerOpenings++; return Json(new JsonObject { ["opened"] = true }); });
        app.MapGet("/api/v1/printers/pdf/receipt", (HttpRequest request) =>
        {
            var receipt = Find(request).LastOrDefault();
            return receipt == null ? Problem(404, -404, "Receipt not found.") : Results.Bytes(Pdf(ReceiptText(receipt)), "application/pdf");
        });

        app.MapGet("/api/v1/certificates", () => Json(CertificateExpiration == null ? new JsonArray() : new JsonArray(Certificate())));
        app.MapPost("/api/v1/certificates", (JsonObject body) =>
        {
            try
            {
                using var cert = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12(Convert.FromBase64String((string?)body["data"] ?? string.Empty), (string?)body["password"]);
                // Only the expiry date is kept from the uploaded PKCS#12 file. The key is dropped
                // and nothing is ever signed with it, whereas the eKasa service signs each receipt
                // with this certificate's private key.
                CertificateExpiration = cert.NotAfter;
                return Json(Certificate());
            }
            catch (Exception ex) when (ex is FormatException or CryptographicException)
            {
                return Problem(400, -400, "The certificate can't be read.");
            }
        });
        app.MapGet("/api/v1/certificates/latest", () => CertificateExpiration == null ? Results.NoContent() : Json(Certificate()));
        app.MapGet("/api/v1/certificates/valid/latest", () => CertificateExpiration > DateTime.Now ? Json(Certificate()) : Results.NoContent());

        app.MapPost("/api/v1/payments/qr", (JsonObject body) =>
        {
            if ((string?)body["scheme"] != "payme")
                return Problem(400, -400, "Unknown QR payment scheme.");
            var id = Guid.NewGuid().ToString("N");
            var payment = new JsonObject { ["id"] = id, ["amount"] = body["amount"]?.DeepClone(), ["status"] = "pending", ["link"] = $"https://payme.sk/?V=1&AM={(decimal?)body["amount"] ?? 0:0.00}&PI={id}" };
            lock (gate)
                qrPayments[id] = payment;
            return Json(payment);
        });
        app.MapGet("/api/v1/payments/qr/{id}", (string id) => QrPayment(id, p => Json(p)));
        app.MapPost("/api/v1/payments/qr/{id}/render", (string id, JsonObject body) => (string?)body["renderer"] != "posPrinter"
            ? Problem(400, -400, "Unknown QR code renderer.")
            : QrPayment(id, p => { Print("QR " + p["link"]); return Json(JsonValue.Create(true)); }));
        app.MapPost("/api/v1/payments/qr/{id}/print_non_delivery_notice", (string id) => QrPayment(id, p => { Print("Oznámenie o nedoručení platby " + p["amount"]); return Json(new JsonObject { ["printed"] = true }); }));

        const string queuePath = "/api/v1/queue/items/unprocessed";
        app.MapMethods(queuePath, new[] { "HEAD" }, (HttpRequest request, HttpResponse response) =>
        {
            response.Headers["X-Total-Count"] = Unprocessed(request).Count().ToString();
            return Results.Ok();
        });
        app.MapGet(queuePath, (HttpRequest request) => Json(new JsonArray(Page(Unprocessed(request), request).Select(r => (JsonNode)new JsonObject
        {
            ["id"] = r["id"]!.DeepClone(), ["externalId"] = r["externalId"]?.DeepClone(), ["type"] = "Receipt", ["state"] = "Created",
            ["cashRegisterCode"] = r["data"]!["cashRegisterCode"]?.DeepClone(), ["date"] = r["date"]!.DeepClone(),
        }).ToArray())));
        app.MapPost("/api/v1/requests/unprocessed/process", (string cashRegisterCode) =>
        {
            lock (gate)
            {
                foreach (var receipt in receipts.Where(r => r["isSuccessful"] is null && (string?)r["data"]!["cashRegisterCode"] == cashRegisterCode))
                    SendToEKasa(receipt);
            }
            return Json(JsonValue.Create(true));
        });
        app.MapGet("/api/v1/requests", (HttpRequest request, int pageSize, int pageNumber, string? type, string? state) =>
        {
            lock (gate)
            {
                var all = Find(request).Where(r => (type == null || type == (string?)r["data"]!["receiptType"]) && (state == null || state == RequestState(r))).ToList();
                var page = all.Skip((pageNumber - 1) * pageSize).Take(pageSize).Select(r => (JsonNode)RequestDetails(r));
                return Json(new JsonObject { ["items"] = new JsonArray(page.ToArray()), ["pageNumber"] = pageNumber, ["pageSize"] = pageSize, ["totalCount"] = all.Count });
            }
        });

        app.MapGet("/api/v1/logs", (HttpRequest request) =>
        {
            var lines = new[] { $"{DateTime.Now:O} INF Portos eKasa stand-in", $"{DateTime.Now:O} INF {Requests} requests" };
            var accept = request.Headers.Accept.ToString();
            if (accept.Contains("application/json"))
                return Json(new JsonArray(lines.Select(l => (JsonNode)JsonValue.Create(l)!).ToArray()));
            if (accept.Contains("application/zip"))
            {
                using var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(archive.CreateEntry("portos.log").Open()))
                    writer.Write(string.Join("\n", lines));
                return Results.Bytes(zip.ToArray(), "application/zip");
            }
            return Results.Text(string.Join("\n", lines), "text/plain");
        });

        app.MapGet("/api/v1/product/info", () => Json(new JsonObject { ["name"] = "Portos eKasa (stand-in)", ["version"] = "1.0.0", ["vendor"] = "Wrap" }));
        app.MapGet("/api/v1/product/info/ppekk", () => Json(new JsonObject { ["id"] = "PPEKK-STANDIN-1" }));
        app.MapGet("/api/v1/connectivity/status", () => Json(new JsonObject { ["state"] = Offline ? "Down" : "Up" }));
        app.MapGet("/api/v1/index_table/status", () => Json(new JsonObject { ["isValid"] = true }));
        app.MapPost("/api/v1/index_table/restore", () => { lock (gate) return Json(new JsonObject { ["mode"] = "Full", ["restoredCount"] = receipts.Count }); });
        app.MapPost("/api/v1/license/verify", () => Json(new JsonObject { ["isValid"] = false, ["alertType"] = "Error", ["message"] = "The licence can't be verified: no licence server is reachable." }));
        app.MapGet("/api/v1/storage/info", () => Json(new JsonObject
        {
            ["product"] = new JsonObject { ["name"] = "CHDU stand-in", ["serialNumber"] = "CHDU0001", ["vendorName"] = "Wrap", ["version"] = "1.0" },
            ["capacity"] = new JsonObject { ["total"] = StorageTotal, ["used"] = StorageUsed },
            ["isReadOnly"] = StorageReadOnly,
        }));
        app.MapGet("/api/v1/storage/devices", () => Json(new JsonObject { ["devices"] = new JsonArray(new JsonObject { ["name"] = "CHDU0001", ["type"] = "SerialPort" }) }));
        app.MapGet("/api/v1/storage/last_receipt_number", (string cashRegisterCode) =>
        {
            lock (gate)
                return Json(new JsonObject { ["receiptNumber"] = lastNumbers.GetValueOrDefault(cashRegisterCode) });
        });
        app.MapPost("/api/v1/system/restart", () => Json(new JsonObject { ["restarting"] = true }));
    }

    private IResult Register(JsonObject body, string? receiptType)
    {
        var data = body["request"]?["data"]?.DeepClone().AsObject();
        var code = (string?)data?["cashRegisterCode"];
        if (data == null || string.IsNullOrEmpty(code))
            return Problem(400, -400, "The receipt has no cash register code.");
        var type = receiptType ?? (string?)data["receiptType"] ?? "CashRegister";
        if (CertificateExpiration == null || CertificateExpiration < DateTime.Now)
            return Problem(403, -100, "No valid certificate for the cash register.");
        if (StorageReadOnly)
            return Problem(503, StorageReadOnlyCode, "The storage is read only.");
        var amount = data["amount"] is { } a ? (decimal)a : (data["payments"]?.AsArray().Sum(p => (decimal)p!["amount"]!) ?? 0);
        var now = DateTime.Now;
        JsonObject receipt;
        lock (gate)
        {
            var number = lastNumbers.GetValueOrDefault(code) + 1;
            lastNumbers[code] = number;
            data["receiptType"] = type;
            data["receiptNumber"] = number;
            data["okp"] = Okp(code, number, now, amount);
            data["issueDate"] ??= now;
            data["createDate"] = now;
            data["amount"] = amount;
            receipt = new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["externalId"] = body["request"]?["externalId"]?.DeepClone(), ["date"] = now, ["data"] = data, ["isSuccessful"] = null };
            StorageUsed += 512;
            receipts.Add(receipt);
            if (!Offline)
                SendToEKasa(receipt);
        }
        if (body["print"] is JsonObject print && print["printerName"] is not null && (string?)print["printerName"] != "Pos")
            Print($"{print["printerName"]}: {print["options"]?["to"]}\n{ReceiptText(receipt)}");
        else if (PrinterState == "Ready")
            Print(ReceiptText(receipt));
        if ((bool?)body["print"]?["options"]?["openDrawer"] == true)
            DrawerOpenings++;
        return Results.Json(Result(receipt), statusCode: Offline ? 202 : 200);
    }

    /// <summary>
    /// Marks the receipt as processed at once, with a locally generated O- id and no network call.
    /// The eKasa service instead hands the receipt to the eKasa system and takes the id from its
    /// answer.
    /// </summary>
    private static void SendToEKasa(JsonObject receipt)
    {
        receipt["isSuccessful"] = true;
        receipt["response"] = new JsonObject { ["processDate"] = DateTime.Now, ["data"] = new JsonObject { ["id"] = "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant() } };
    }

    private static JsonObject Result(JsonObject receipt) => new()
    {
        ["request"] = new JsonObject { ["id"] = receipt["id"]!.DeepClone(), ["externalId"] = receipt["externalId"]?.DeepClone(), ["date"] = receipt["date"]!.DeepClone(), ["data"] = receipt["data"]!.DeepClone() },
        ["response"] = receipt["response"]?.DeepClone(),
        ["isSuccessful"] = receipt["isSuccessful"]?.DeepClone(),
    };

    private static string RequestState(JsonObject receipt) => receipt["isSuccessful"] is null ? "Waiting" : "Processed";

    private static JsonObject RequestDetails(JsonObject receipt) => new()
    {
        ["id"] = receipt["id"]!.DeepClone(), ["externalId"] = receipt["externalId"]?.DeepClone(), ["state"] = RequestState(receipt),
        ["date"] = receipt["date"]!.DeepClone(), ["data"] = receipt["data"]!.DeepClone(),
    };

    private static string? Query(HttpRequest request, string key) => request.Query.TryGetValue(key, out var v) ? v.ToString() : null;

    /// <summary>
    /// The stored receipts that the query's selectors (id, external id, code, number or number
    /// range, year and month, date range) pick.
    /// </summary>
    private List<JsonObject> Find(HttpRequest request)
    {
        string? Query(string key) => PortosServiceStandIn.Query(request, key);
        long Number(JsonObject r) => (long)r["data"]!["receiptNumber"]!;
        DateTime Date(JsonObject r) => (DateTime)r["date"]!;
        DateTime Parse(string date) => DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
        lock (gate)
        {
            return receipts.Where(r =>
                (Query("id") is not { } id || r["id"]!.ToString() == id)
                && (Query("externalId") is not { } ext || (string?)r["externalId"] == ext)
                && (Query("cashRegisterCode") is not { } code || (string?)r["data"]!["cashRegisterCode"] == code)
                && (Query("receiptNumber") is not { } no || Number(r).ToString() == no)
                && (Query("receiptNumberFrom") is not { } noFrom || Number(r) >= long.Parse(noFrom))
                && (Query("receiptNumberTo") is not { } noTo || Number(r) <= long.Parse(noTo))
                && (Query("year") is not { } year || Date(r).Year.ToString() == year)
                && (Query("month") is not { } month || Date(r).Month.ToString() == month)
                && ((Query("dateFrom") ?? Query("from")) is not { } from || Date(r) >= Parse(from))
                && ((Query("dateTo") ?? Query("to")) is not { } to || Date(r) <= Parse(to))).ToList();
        }
    }

    /// <summary>The receipts waiting in the queue, as Created items of type Receipt, that the query's type and state pick.</summary>
    private IEnumerable<JsonObject> Unprocessed(HttpRequest request)
        => Find(request).Where(r => r["isSuccessful"] is null
            && Query(request, "type") is null or "Receipt"
            && Query(request, "state") is null or "Created" or "Unprocessed");

    private static IEnumerable<JsonObject> Page(IEnumerable<JsonObject> items, HttpRequest request)
    {
        if (Query(request, "skip") is { } skip)
            items = items.Skip(int.Parse(skip));
        return Query(request, "take") is { } take ? items.Take(int.Parse(take)) : items;
    }

    private IResult QrPayment(string id, Func<JsonObject, IResult> answer)
    {
        lock (gate)
            return qrPayments.TryGetValue(id, out var payment) ? answer(payment) : Problem(404, -404, "QR payment not found.");
    }

    private JsonObject Certificate() => new()
    {
        ["serialNumber"] = "STANDIN-CERT-1",
        ["issueDate"] = CertificateExpiration!.Value.AddYears(-2),
        ["expirationDate"] = CertificateExpiration,
        ["isExpired"] = CertificateExpiration < DateTime.Now,
    };

    private void Print(string text)
    {
        lock (Printed)
            Printed.Add(text);
    }

    private static string ReceiptText(JsonObject receipt)
    {
        var data = receipt["data"]!;
        var lines = new List<string> { $"{data["receiptType"]} č. {data["receiptNumber"]}", $"OKP: {data["okp"]}" };
        foreach (var item in data["items"]?.AsArray() ?? new JsonArray())
            lines.Add($"{item!["name"]} {item["quantity"]?["amount"]} x {item["unitPrice"]} = {item["price"]}");
        lines.Add($"Spolu: {data["amount"]}");
        return string.Join("\n", lines);
    }

    /// <summary>The eKasa OKP: 5 groups of 8 hex digits from a hash of the receipt's identity.</summary>
    private static string Okp(string code, long number, DateTime date, decimal amount)
    {
        // The hash uses the plain receipt fields and no key, keeping the first 40 hex digits of a
        // SHA-256 digest. In eKasa the OKP is derived from the PKP, a signature made with the cash
        // register's private key, so these codes match no certificate.
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{code}|{number}|{date:O}|{amount}")));
        return string.Join("-", Enumerable.Range(0, 5).Select(i => hash.Substring(i * 8, 8)));
    }

    /// <summary>A one-page PDF with the receipt's lines.</summary>
    private static byte[] Pdf(string text)
    {
        var content = new StringBuilder("BT /F1 10 Tf 20 800 Td 12 TL");
        foreach (var line in text.Split('\n'))
            content.Append(" (").Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
        content.Append(" ET");
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.Latin1.GetByteCount(content.ToString())} >>\nstream\n{content}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    private static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

    private static IResult Problem(int status, int code, string title)
        => Results.Json(new JsonObject { ["type"] = "about:blank", ["title"] = title, ["status"] = status, ["detail"] = title, ["code"] = code }, statusCode: status, contentType: "application/problem+json");
}
