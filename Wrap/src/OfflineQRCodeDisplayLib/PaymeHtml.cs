/*
 * Builds two kinds of self-contained HTML page for a payment display: a payment page with the
 * amount, recipient, IBAN, reference and one or two QR codes, and a message page with a title,
 * text and a status icon. QR codes are rendered locally into PNG data URLs, so the page needs no
 * image download. Both page builders call AppendCss and AppendScript while writing the head, so
 * they share one stylesheet, the timeout bar animation and the close button wiring. The close
 * button talks to a host object `AppBridge` only when the hosting view exposes it. Caller text
 * shown on the page is HTML-encoded; the visible labels come from `PayZenvafenResources`.
 */
using Tools;
using System.Net;
using System.Globalization;
using System.Text;
using QRCoder;
using System.Diagnostics;
using Wrap.Devices.PayZenvafen.Properties;

namespace OfflineQRCodeDisplayLib;

internal static class PaymeHtml
{
    /// <summary>
    /// Vrati HTML stranku s QR kodom - generovany PayBysquare (PCBS) a URL forma
    /// </summary>
    public static string BuildHtmlQRForDisplay(
     string paymeUrl,
     string iban,
     decimal sumaEur,
     string creditorName,
     string? referencia = null,
     string? payBySquare = null,
     bool useOnlineQR = false,
     TimeSpan? timeoutDisplay = null)
    {
        // --- QR kód: base64 embed ---
        string qrDataUrlPayme = GenerateQrCodeBase64(paymeUrl);
        // The second QR code exists only when a PayBySquare payload is given. A null or empty
        // payload leaves this null, and that null later turns off the tab buttons, the second QR
        // container and the tab script.
        string? qrDataUrlPayBySquare = !string.IsNullOrEmpty(payBySquare) ? GenerateQrCodeBase64(payBySquare) : null;

        // --- IBAN normalizácia a rozdelenie do skupín po 4 ---
        string compactIban = new string((iban ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        // Non-alphanumeric characters are dropped and letters upper-cased before grouping, and a
        // null IBAN becomes an empty string. For example, a 22-character compact IBAN gives (22 +
        // 3) / 4 = 6 groups, the last of them 2 characters long.
        string formattedIban = ChunkEvery(compactIban, 4); // "SK12 3456 7890 1234 5678 90"

        var sk = new CultureInfo("sk-SK");
        // The amount uses Slovak formatting with a decimal comma and grouped thousands, e.g.
        // 1234.5 shows as "1 234,50". This string is only displayed; the amount inside the payme
        // URL is formatted separately by the caller.
        string amountStr = sumaEur.ToString("N2", sk); // "39,99"

        // --- HTML escape ---
        string owner = WebUtility.HtmlEncode(creditorName);
        // A null reference produces an empty `ref` div, while the reference heading above it is
        // still written.
        string reference = WebUtility.HtmlEncode(referencia ?? "");
        string ibanHtml = WebUtility.HtmlEncode(formattedIban);

        var sb = new StringBuilder();
        sb.AppendLine("<!doctype html>");
        sb.AppendLine("<html lang=\"sk\">");
        sb.AppendLine("<head>");
        sb.AppendLine("<meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">");
        sb.AppendLine($"<title>{PayZenvafenResources.PayQRHTitlePayPage}</title>");

        AppendCss(sb);
        // The second argument is true only when the PayBySquare QR exists, which adds the
        // tab-switching script. The third argument is always true here, so the close button
        // cancels the payment instead of just closing the view.
        AppendScript(sb, qrDataUrlPayBySquare != null, true);

        if (timeoutDisplay != null)
        {
            sb.AppendLine("<script>");
            sb.AppendLine("  document.addEventListener('DOMContentLoaded', function() {");
            // Seconds are written with the invariant culture so a fractional value stays a single
            // JavaScript number, e.g. 7.5 becomes `startTimeoutBar(7.5)`. A culture that writes
            // "7,5" would pass two arguments instead.
            sb.AppendLine($"    startTimeoutBar({timeoutDisplay.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture)});");
            sb.AppendLine("  });");
            sb.AppendLine("</script>");
        }

        sb.AppendLine("</head>");
        sb.AppendLine("<body>");

        // The close button is always written. The script added earlier either attaches a click
        // handler to it or hides it when the host bridge method is missing.
        sb.AppendLine("<div id=\"close\"><svg width=\"64\" height=\"64\" viewBox=\"0 0 64 64\" aria-hidden=\"true\"><path d=\"M22 22 L42 42\" fill=\"none\" stroke=\"#ef4444\" stroke-width=\"5\" stroke-linecap=\"round\"></path><path d=\"M42 22 L22 42\" fill=\"none\" stroke=\"#ef4444\" stroke-width=\"5\" stroke-linecap=\"round\"></path></svg></div>");

        sb.AppendLine("<div class=\"full\">");
        sb.AppendLine("  <div class=\"card\">");
        sb.AppendLine("    <div class=\"left\">");
        sb.AppendLine($"      <div class=\"title\">{PayZenvafenResources.PayQRHSumaPlatba}</div>");
        sb.AppendLine($"      <div class=\"amount\">{amountStr}&nbsp;€</div>");
        sb.AppendLine($"      <div class=\"small\">{PayZenvafenResources.PayQRHPrijemca}</div>");
        sb.AppendLine($"      <div class=\"owner\">{owner}</div>");
        sb.AppendLine($"      <div class=\"iban\">{ibanHtml}</div>");
        sb.AppendLine($"      <div class=\"small ref-title\" style=\"margin-top:8px;\">{PayZenvafenResources.PayQRHRefPlatby}</div>");
        sb.AppendLine($"      <div class=\"ref\">{reference}</div>");
        // The tabs are written only when both QR codes exist. Their ids must match the ones looked
        // up by the tab script in AppendScript.
        if (qrDataUrlPayBySquare != null)
        {
            sb.AppendLine("      <div class=\"tabs\">");
            sb.AppendLine($"        <button id=\"tab-payme\" class=\"tab-btn active\">{PayZenvafenResources.PayQRHTab1Title}</button>");
            sb.AppendLine($"        <button id=\"tab-pbs\" class=\"tab-btn\">{PayZenvafenResources.PayQRHTab2Title}</button>");
            sb.AppendLine("      </div>");
        }
        sb.AppendLine("    </div>");
        sb.AppendLine("    <div class=\"qr-wrap\">");
        // The image source is the full data URL, so the PNG travels inside the HTML. This
        // container is visible at load, matching the `active` class on the payme tab.
        sb.AppendLine($"      <div id=\"qr-payme\" class=\"qr-container\"><img class=\"qr\" alt=\"{PayZenvafenResources.PayQRHkodQRPayme}\" src=\"{qrDataUrlPayme}\"></div>");
        if (qrDataUrlPayBySquare != null)
        {
            // The PayBySquare container starts hidden. The tab script toggles `display` between
            // the two containers.
            sb.AppendLine($"      <div id=\"qr-pbs\" class=\"qr-container\" style=\"display:none;\"><img class=\"qr\" alt=\"{PayZenvafenResources.PayQRHkodQRPayBySquare}\" src=\"{qrDataUrlPayBySquare}\"></div>");
        }
        sb.AppendLine("    </div>");

        sb.AppendLine("  </div>");
        sb.AppendLine("</div>");
        // `startTimeoutBar` looks up this element by id and does nothing if it is missing, so the
        // id must stay the same in both page builders.
        sb.AppendLine("<div id=\"timeout-bar\"></div>");
        sb.AppendLine("</body>");
        sb.AppendLine("</html>");

        return sb.ToString();
    }

    /// <summary>
    /// Generuje dátové URL pre base64 PNG QR kódu z payload reťazca.
    /// Vytvára kompletný URL pre zabudovanie alebo embedovanie do HTML obrázka.
    /// </summary>
    /// <param name="payload">Reťazec pre zakódovanie do QR kódu (napr. payme odkaz alebo BySquare reťazec).</param>
    /// <returns>Kompletný dátový URL pre base64 PNG obrázka.</returns>
    private static string GenerateQrCodeBase64(string payload)
    {
        var generator = new QRCodeGenerator();
        // Error correction level Q is the QR standard's second-highest level; it makes the code
        // larger but still readable when partly damaged.
        var qrData = generator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.Q);
        var pngQr = new PngByteQRCode(qrData);
        // Each QR module becomes 20×20 pixels and the quiet zone is included. The stylesheet
        // scales the image, so this sets sharpness rather than on-screen size.
        var qrBytes = pngQr.GetGraphic(pixelsPerModule: 20, drawQuietZones: true);
        string qrDataUrl = "data:image/png;base64," + Convert.ToBase64String(qrBytes);
        return qrDataUrl;
    }

    /// <summary>
    /// Builds an HTML page displaying a message, title, icon, and optional close button with timeout support.
    /// </summary>
    /// <param name="message">The main message text to display on the page.</param>
    /// <param name="title">Page title displayed prominently at top; defaults to "QR platba" if null.</param>
    /// <param name="messageType">Optional message type (Information, Warning, Error, Start) to determine display icon; defaults to Information.</param>
    /// <param name="timeoutMsg">Optional timeout duration to auto-close the page after the specified time.</param>
    /// <returns>Complete HTML as string, safely escapes message and title for HTML injection prevention.</returns>
    public static string BuildMessage(
      string message,
      string? title = null,
      TraceEventType messageType = TraceEventType.Information,
      TimeSpan? timeoutMsg = null)
    {
        // The default only affects the heading inside the page body. The document `<title>` always
        // comes from the resource string.
        title ??= "QR platba";
        var sb = new StringBuilder();

        // --- HTML šablóna ---
        sb.AppendLine("<!doctype html>");
        sb.AppendLine("<html lang=\"sk\">");
        sb.AppendLine("<head>");
        sb.AppendLine("<meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">");
        sb.AppendLine($"<title>{PayZenvafenResources.PayQRHTitleMsgPage}</title>");
        AppendCss(sb);
        AppendScript(sb, false, false);

        // As on the payment page, the bar starts only when a timeout is given. Without one, the
        // bar element stays at full width and never animates.
        if (timeoutMsg != null)
        {
            sb.AppendLine("<script>");
            sb.AppendLine("  document.addEventListener('DOMContentLoaded', function() {");
            sb.AppendLine($"    startTimeoutBar({timeoutMsg.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture)});");
            sb.AppendLine("  });");
            sb.AppendLine("</script>");
        }

        sb.AppendLine("</head>");
        sb.AppendLine("<body>");

        sb.AppendLine("<div id=\"close\"><svg width=\"64\" height=\"64\" viewBox=\"0 0 64 64\" aria-hidden=\"true\">");
        sb.AppendLine("  <path d=\"M22 22 L42 42\" fill=\"none\" stroke=\"#ef4444\" stroke-width=\"5\" stroke-linecap=\"round\"></path>");
        sb.AppendLine("  <path d=\"M42 22 L22 42\" fill=\"none\" stroke=\"#ef4444\" stroke-width=\"5\" stroke-linecap=\"round\"></path>");
        sb.AppendLine("</svg></div>");

        sb.AppendLine("<div class=\"full\">");
        sb.AppendLine("    <div class=\"center\">");
        // Title and message are encoded because they come from the caller. The icon on the next
        // line is not encoded, because it is markup produced by GetIcon.
        sb.AppendLine($"      <div class=\"title\">{WebUtility.HtmlEncode(title)}</div>");
        sb.AppendLine($"      <div class=\"msg\">{WebUtility.HtmlEncode(message)}</div>");
        sb.AppendLine($"      <div class=\"icon\">{GetIcon(messageType)}</div>");
        sb.AppendLine("    </div>");
        sb.AppendLine("</div>");
        sb.AppendLine("<div id=\"timeout-bar\"></div>");
        sb.AppendLine("</body>");
        sb.AppendLine("</html>");

        return sb.ToString();
    }

    /// <summary>
    /// Vráti SVG ikonu podľa TraceEventType.
    /// </summary>
    /// <param name="messageType">Typ správy (Information, Warning, Error, Start)</param>
    /// <returns>SVG reťazec pre zobrazenie ikony</returns>
    private static string GetIcon(TraceEventType messageType)
    {
        string icon;
        // Error and Stop share the red cross icon. Every value not matched by the branches below,
        // including Information, falls through to the green check mark.
        if (messageType == TraceEventType.Error || messageType == TraceEventType.Stop)
        {
            icon = @"<svg width=""64"" height=""64"" viewBox=""0 0 64 64"" aria-hidden=""true"">
  <circle cx=""32"" cy=""32"" r=""28"" fill=""none"" stroke=""#ef4444"" stroke-width=""4""></circle>
  <!-- X -->
  <path d=""M22 22 L42 42"" 
        fill=""none"" 
        stroke=""#ef4444"" 
        stroke-width=""5"" 
        stroke-linecap=""round""></path>
  <path d=""M42 22 L22 42"" 
        fill=""none"" 
        stroke=""#ef4444"" 
        stroke-width=""5"" 
        stroke-linecap=""round""></path>
</svg>
";
        }
        else if (messageType == TraceEventType.Warning)
        {
            icon = @"<svg width=""64"" height=""64"" viewBox=""0 0 64 64"" aria-hidden=""true"">
  <circle cx=""32"" cy=""32"" r=""28"" fill=""none"" stroke=""#facc15"" stroke-width=""4""></circle>

  <!-- výkričník – horná čiara -->
  <path d=""M32 18 L32 36""
        fill=""none""
        stroke=""#facc15""
        stroke-width=""5""
        stroke-linecap=""round""></path>

  <!-- bodka -->
  <circle cx=""32"" cy=""46"" r=""3"" fill=""#facc15""></circle>
</svg>
";
        }
        else if (messageType == TraceEventType.Start)
        {
            // The Start icon is a faint ring with a small dot that `animateTransform` rotates
            // around the centre (32, 32) once every 0.85 s, indefinitely.
            icon = @"<svg width=""64"" height=""64"" viewBox=""0 0 64 64"" aria-hidden=""true"">
  <circle cx=""32"" cy=""32"" r=""28"" stroke=""#34d399"" stroke-width=""4"" fill=""none"" opacity=""0.3""></circle>

  <circle cx=""32"" cy=""4"" r=""5"" fill=""#34d399"">
    <animateTransform attributeName=""transform"" type=""rotate"" from=""0 32 32"" to=""360 32 32"" dur=""0.85s"" repeatCount=""indefinite""></animateTransform>
  </circle>
</svg>";
        }
        else
        {
            // The check mark is drawn by animating the dash offset. The path M18 34 L30 46 L50 20
            // is about 17 + 33 = 50 units long, so a dash pattern and offset of 60 hide it at
            // first. Moving the offset to 0 over 0.5 s reveals it, and `fill="freeze"` keeps it
            // visible afterwards.
            icon = @"<svg width=""64"" height=""64"" viewBox=""0 0 64 64"" aria-hidden=""true"">
  <!-- Kruhový rámček -->
  <circle cx=""32"" cy=""32"" r=""28"" fill=""none"" stroke=""#22c55e"" stroke-width=""4"" opacity=""0.3""></circle>

  <!-- Fajka s animáciou vykresľovania -->
  <path id=""ok-check""
        d=""M18 34 L30 46 L50 20""
        fill=""none""
        stroke=""#22c55e""
        stroke-width=""5""
        stroke-linecap=""round""
        stroke-linejoin=""round""
        stroke-dasharray=""60""
        stroke-dashoffset=""60"">
    <animate attributeName=""stroke-dashoffset""
             from=""60""
             to=""0""
             dur=""0.5s""
             fill=""freeze"" />
  </path>
</svg>
";
        }
        return icon;
    }


    /// <summary>
    /// Pripoji JavaScript kod do HTML stránky na spracovanie timeoutu a tab navigáciu.
    /// </summary>
    /// <param name="sb">Referencia na StringBuilder pre pripojenie.</param>
    /// <param name="addTabLogic">Ak true, pridá JavaScript pre prepínanie záložiek platby.</param>
    ///  <param name="addCancelPayment">Ak true, pridá JavaScript pre volanie metody na zrušenie platby</param>
    private static void AppendScript(StringBuilder sb, bool addTabLogic, bool addCancelPayment)
    {
        // --- HTML šablóna ---
        StringBuilder script = new();

        script.AppendLine("<script>");
        // `startTimeoutBar` sets the bar to full width and sets the transition duration, then
        // shrinks it to 0% on the next animation frame. Doing this in a later frame makes the CSS
        // `transition: width linear` animate the change instead of jumping. After the given number
        // of seconds the bar is hidden.
        script.AppendLine("""

                function startTimeoutBar(seconds = 5) {
                    const bar = document.getElementById('timeout-bar');
                    if (!bar) return;
                    bar.style.width = "100%";
                    bar.style.transitionDuration = seconds + "s";

                    requestAnimationFrame(() => {
                        bar.style.width = "0%";
                    });

                    setTimeout(() => {
                        bar.style.display = "none";
                    }, seconds * 1000);
                }

        """);

        // Both branches run on DOMContentLoaded, because this script sits in the head before the
        // `#close` element exists. The payment page asks the host to cancel the payment, while the
        // message page asks it only to close the view. In either case the button is hidden when
        // the host method is not a function.
        if (addCancelPayment)
        {
            script.AppendLine("""

                document.addEventListener("DOMContentLoaded", () => {
                    const c = document.getElementById("close");
                    if(!c) return;

                    if (window.AppBridge && typeof AppBridge.cancelPayment === "function") {
                        c.addEventListener("click", () => {
                            AppBridge.cancelPayment();
                        });
                    } else {
                        c.style.display = "none";
                    }
                });
            """);
        }
        else
        {
            script.AppendLine("""

                document.addEventListener("DOMContentLoaded", () => {
                    const c = document.getElementById("close");
                    if(!c) return;

                    if (window.AppBridge && typeof AppBridge.closeView === "function") {
                        c.addEventListener("click", () => {
                            AppBridge.closeView();
                        });
                    } else {
                        c.style.display = "none";
                    }
                });
            """);
        }

        // Callers pass true only when the page contains both tab buttons and both QR containers,
        // because the handlers use those elements without null checks.
        if (addTabLogic)
        {
            // Each tab click shows its own QR (and data block, where the page has one) and hides
            // the other, and moves the active class. The element ids used here must match the
            // ones written in BuildHtmlQRForDisplay.
            script.AppendLine($$"""

               document.addEventListener('DOMContentLoaded', () => {
                    const tabPayme = document.getElementById('tab-payme');
                    const tabPbs = document.getElementById('tab-pbs');
                    const qrPayme = document.getElementById('qr-payme');
                    const qrPbs = document.getElementById('qr-pbs');
                    const dataPayme = document.querySelector('.payme-data');
                    const dataPbs = document.querySelector('.pbs-data');

                    tabPayme.addEventListener('click', () => {
                        tabPayme.classList.add('active');
                        tabPbs.classList.remove('active');
                        qrPayme.style.display = 'block';
                        qrPbs.style.display = 'none';
                        if (dataPayme) dataPayme.style.display = 'block';
                        if (dataPbs) dataPbs.style.display = 'none';
                    });

                    tabPbs.addEventListener('click', () => {
                        tabPbs.classList.add('active');
                        tabPayme.classList.remove('active');
                        qrPbs.style.display = 'block';
                        qrPayme.style.display = 'none';
                        if (dataPbs) dataPbs.style.display = 'block';
                        if (dataPayme) dataPayme.style.display = 'none';
                    });
                });
            """);
        }

        script.AppendLine("</script>");

        // The whole script is collected in its own builder and then added as one block, so the
        // `<script>` tags and every optional part stay together in the head.
        sb.AppendLine(script.ToString());
    }

    /// <summary>
    /// Pripoji CSS štýlový kód do HTML výstupu.
    /// </summary>
    /// <param name="sb">Referencia na StringBuilder pre pripojenie CSS.</param>
    private static void AppendCss(StringBuilder sb)
    {
        // The base layout is a two-column card with the QR code on the right. Below 780 px wide it
        // becomes one column with the QR first. At 340 px tall or less it becomes a compact
        // two-column layout whose QR fits the viewport height. At 200 px wide or 160 px tall it
        // hides all text except a small amount badge, and the QR fills the screen. The
        // `#timeout-bar` transition rule is what the timeout script relies on to animate the
        // width.
        sb.AppendLine("""

                <style>
                :root{--bg:#0b1220;--text:#fff;--muted:#cbd5e1;--accent:#ffd166;--btn-bg:rgba(255,255,255,0.1);--btn-hover:rgba(255,255,255,0.15);--btn-active:var(--accent);}
                html,body{height:100%;margin:0;font-family:Inter,system-ui,-apple-system,'Segoe UI',Roboto,'Helvetica Neue',Arial;background:var(--bg);color:var(--text);}
                .full{min-height:100vh;display:flex;align-items:center;justify-content:center;padding:20px;box-sizing:border-box;}
                .card{width:100%;max-width:860px;background:linear-gradient(180deg,rgba(255,255,255,.02),rgba(255,255,255,.01));border-radius:16px;padding:28px;
                box-shadow:0 10px 30px rgba(2,6,23,.6);display:grid;grid-template-columns:1fr 420px;gap:24px;align-items:center;}
                
                #close{position:fixed;top:20px;left:20px;z-index:100000;cursor:pointer;width:40px;height:40px;display:flex;align-items:center;justify-content:center;}
                #close svg{width:32px;height:32px;}

                .title{font-size:clamp(18px,2.2vw,22px);color:var(--muted);margin-bottom:8px;}
                .amount{font-size:clamp(40px,7vw,72px);font-weight:700;color:var(--accent);line-height:1;margin:0 0 10px 0;}
                .small{font-size:14px;color:var(--muted);}
                .iban{font-size:clamp(14px,2.0vw,22px);letter-spacing:2px;margin:8px 0 6px 0;font-weight:600;}
                .owner{font-size:clamp(18px,2.0vw,22px);margin:8px 0 6px 0;font-weight:600;}
                .ref{font-size:16px;color:var(--muted);word-break:break-all;}
                .hint{margin-top:18px;font-size:14px;color:var(--muted);}
                .qr-wrap{display:flex;align-items:center;justify-content:center;gap:14px;flex-direction:column;}
                .qr{width:min(78vw,380px);background:#fff;padding:12px;border-radius:12px;}
                .scan-text{font-size:15px;color:var(--muted);text-align:center;}
                .link{font-size:12px;color:var(--muted);word-break:break-all;margin-top:8px;}
                
                .left{padding:16px 8px;}
                .center {display: flex;flex-direction: column; align-items: center;justify-content: center;text-align: center;padding: 16px 8px;}
                
                .msg{font-size:clamp(28px,2.5vw,40px);color:var(--muted);margin-bottom:8px;}

                #timeout-bar {position: fixed;bottom:0;left:0;width: 100%;height: 1.56vh;background: yellow;z-index: 99999;transition: width linear;}

                .tabs{display:flex;gap:8px;margin-bottom:8px;margin-top: 16px;}
                .tab-btn{background:var(--btn-bg);color:var(--text);border:1px solid rgba(255,255,255,0.2);padding:8px 16px;border-radius:8px;cursor:pointer;font-size:1.2em;transition:background .2s;}
                .tab-btn:hover{background:var(--btn-hover);}
                .tab-btn.active{background:var(--btn-active);color:#000;font-weight:600;border-color:var(--btn-active);}

                @media (max-width:780px){
                    .card{grid-template-columns:1fr;padding:18px;gap:18px;}
                    .left{order:2;text-align:center;}
                    .qr-wrap{order:1;}
                    .iban{font-size:22px;}
                }
                @media (max-width:479px){
                    .qr-wrap{max-width:90%;}
                }
               @media(max-height:340px){
                .full{padding:4px;align-items:stretch;}
                .card{padding:8px;gap:8px;grid-template-columns:1.1fr 1fr;align-items:center;}
                .left{padding:4px;}
                .title{font-size:12px;}
                .small{font-size:11px;}
                .owner,.iban{font-size:12px;letter-spacing:1px;}
                .link,.hint,.scan-text{display:none;}
                .ref{font-size:9px;}
                .qr-wrap{max-height:100%;}
                .qr{width:auto;height:calc(100vh - 20px);max-height:220px;max-width:100%;}
                .scan-text{font-size:11px;}
                .tabs{display:flex;gap:8px;margin-bottom:2px;margin-top: 4px;}
                }
                /*pre vacsie rozmery aby sa uz nenavacsovalo abytocne*/
                @media (min-width: 1280px) and (min-height: 768px) {
                    .full {
                        max-width: 1280px;
                        max-height: 768px;
                        margin: 0 auto;
                    }
                }

                @media (max-width:640px) {
                    .tab-btn {padding: 4px 4px;font-size: 0.9em;}
                }

                /*ultra maly display cca 160x120 px*/
                @media (max-width:200px),(max-height:160px){
                    html,body{margin:0;padding:0;overflow:hidden;height:100%;}
                    .full{min-height:100vh;padding:0;margin:0;display:flex;align-items:center;justify-content:center;}
                    .card{display:flex;flex-direction:column;align-items:center;justify-content:center;padding:0;gap:0;grid-template-columns:1fr;background:none;box-shadow:none;border-radius:0;}
                    .left{padding:0;order:2;position:fixed;bottom:1px;left:0;right:0;text-align:center;z-index:10;}
                    .title,.small,.owner,.iban,.ref,.ref-title,.hint,.link,.scan-text,.tabs{display:none!important;}
                    .amount{font-size:10px;font-weight:700;color:var(--accent);margin:0;line-height:1;background:rgba(11,18,32,0.75);padding:1px 4px;border-radius:3px;display:inline-block;}
                    .qr-wrap{order:1;padding:0;gap:0;max-height:100vh;max-width:100vw;}
                    .qr{width:auto;height:calc(100vh - 14px);max-width:calc(100vw - 4px);padding:2px;border-radius:3px;}
                    #close{top:1px;left:1px;width:16px;height:16px;}
                    #close svg{width:14px;height:14px;}
                    #timeout-bar{height:2px;}
                    .center{padding:2px;}
                    .msg{font-size:10px;margin:0;}
                    .icon svg{width:28px;height:28px;}
                }

                </style>
            """);
    }

    // Rozdelí reťazec na skupiny po size znakov (posledná skupina môže byť kratšia)
    /// <summary>
    /// Rozdelí vstupný reťazec na skupiny dlhé size znakov (posledná môže byť kratšia), pre zobrazenie čísla IBAN účtu 
    /// </summary>
    /// <param name="input">Vstupný reťazec.</param>
    /// <param name="size">Veľkosť skupiny znakov.</param>
    /// <returns>Reťazec rozdelený na skupiny oddelené medzerou.</returns>
    public static string ChunkEvery(string input, int size) =>
      string.IsNullOrEmpty(input) || size <= 0 ? input ?? "" :
      string.Join(" ", Enumerable.Range(0, (input.Length + size - 1) / size)
          .Select(i => input.Substring(i * size, Math.Min(size, input.Length - i * size))));
}
