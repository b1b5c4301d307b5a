/*
 * Checks the payme.sk links that PaymeLinkUtil builds, with their validation and truncation. It
 * also checks the HTML pages PaymeHtml builds for the QR display and for messages, and that enum
 * descriptions come from the resource texts.
 */
using System.ComponentModel;
using System.Diagnostics;
using OfflineQRCodeDisplayLib;
using Tools;
using Wrap.Devices.PayZenvafen;
using Wrap.Devices.PayZenvafen.Properties;

namespace Wrap.Tests;

public class PaymeTests
{
    private const string Iban = "SK31 1200 0000 1987 4263 7541";

    [Fact]
    public void BuildPaymeLink_WritesEscapedQueryAndLeavesOutEmptyParameters()
    {
        // Traced: the blank reference is left out, the IBAN loses its spaces, 39.9 becomes 39.90
        // and the date is written 20260131. The name and message are UTF-8 percent-escaped, with a
        // space as %20 and & as %26.
        var link = PaymeLinkUtil.BuildPaymeLink(Iban, 39.9m, "Kaviareň & Bar", out var warnings,
            referencia: "  ", dueDate: new DateTime(2026, 1, 31), message: "Za kávu");

        Assert.Equal("https://payme.sk/?V=1&IBAN=SK3112000000198742637541&AM=39.90&CC=EUR&CN=Kaviare%C5%88%20%26%20Bar&DT=20260131&MSG=Za%20k%C3%A1vu", link);
        Assert.Equal("", warnings);
    }

    [Fact]
    public void BuildPaymeLink2_RequiresReferenceAndTruncatesWithWarnings()
    {
        // Version 2 writes a zero amount as 0.00, cuts the 75-character name to 70 with a warning,
        // puts the reference in PI and refuses a blank one.
        var link = PaymeLinkUtil.BuildPaymeLink2(Iban, 0m, new string('C', 75), "INV-1", out var warnings);

        Assert.Equal($"https://payme.sk/2/m/PME?IBAN=SK3112000000198742637541&AM=0.00&CC=EUR&CN={new string('C', 70)}&PI=INV-1", link);
        Assert.Contains("CN: skrátené na 70 znakov.", warnings);
        Assert.Throws<ArgumentException>(() => PaymeLinkUtil.BuildPaymeLink2(Iban, 1m, "A", " ", out _));
    }

    [Fact]
    public void BuildPaymeLink_RefusesBadIbanAndMissingCreditor()
    {
        // A bad or empty IBAN gives MessageException, while a blank creditor gives
        // ArgumentException.
        Assert.Throws<MessageException>(() => PaymeLinkUtil.BuildPaymeLink("SK32 1200 0000 1987 4263 7541", 1m, "A", out _));
        Assert.Throws<MessageException>(() => PaymeLinkUtil.BuildPaymeLink("", 1m, "A", out _));
        Assert.Throws<ArgumentException>(() => PaymeLinkUtil.BuildPaymeLink(Iban, 1m, " ", out _));
    }

    [Fact]
    public void BuildHtmlQRForDisplay_EmbedsQrAndTitles_SecondTabOnlyWithPayBySquare()
    {
        // Without a PayBySquare code or a timeout, the page has no PayBySquare QR and no timeout
        // bar, and the creditor name is HTML-escaped.
        var single = PaymeHtml.BuildHtmlQRForDisplay("https://payme.sk/?V=1", Iban, 1234.5m, "<Shop>", "R1");

        Assert.Contains($"<title>{PayZenvafenResources.PayQRHTitlePayPage}</title>", single);
        Assert.False(string.IsNullOrEmpty(PayZenvafenResources.PayQRHTitlePayPage));
        Assert.Contains("src=\"data:image/png;base64,iVBORw0KGgo", single);
        // Line endings are normalised so the check holds whatever newline the builder writes.
        Assert.Contains($"<div class=\"small\">{PayZenvafenResources.PayQRHPrijemca}</div>\n      <div class=\"owner\">&lt;Shop&gt;</div>", single.ReplaceLineEndings("\n"));
        Assert.Contains($"{PayZenvafenResources.PayQRHRefPlatby}</div>\n      <div class=\"ref\">R1</div>", single.ReplaceLineEndings("\n"));
        Assert.Contains("SK31 1200 0000 1987 4263 7541", single);
        Assert.DoesNotContain("qr-pbs", single);
        Assert.DoesNotContain("startTimeoutBar(90)", single);

        // A PayBySquare code adds the second tab and its QR, and a 90-second timeout starts the
        // bar with 90.
        var both = PaymeHtml.BuildHtmlQRForDisplay("https://payme.sk/?V=1", Iban, 1m, "Shop", payBySquare: "0004E000", timeoutDisplay: TimeSpan.FromSeconds(90));
        Assert.Contains($"<button id=\"tab-pbs\" class=\"tab-btn\">{PayZenvafenResources.PayQRHTab2Title}</button>", both);
        Assert.Contains("id=\"qr-pbs\"", both);
        Assert.Contains("startTimeoutBar(90)", both);
    }

    [Theory]
    [InlineData(TraceEventType.Error, "#ef4444")]
    [InlineData(TraceEventType.Stop, "#ef4444")]
    [InlineData(TraceEventType.Warning, "#facc15")]
    [InlineData(TraceEventType.Start, "animateTransform")]
    [InlineData(TraceEventType.Information, "ok-check")]
    public void BuildMessage_ShowsTheIconOfItsType(TraceEventType type, string mark)
    {
        var html = PaymeHtml.BuildMessage("Platba <OK>", messageType: type);

        Assert.Contains($"<title>{PayZenvafenResources.PayQRHTitleMsgPage}</title>", html);
        Assert.Contains("<div class=\"title\">QR platba</div>", html);
        Assert.Contains("Platba &lt;OK&gt;", html);
        // The mark is sought only from the icon div onward, so it must be in the icon and not
        // elsewhere in the page.
        var icon = html[html.IndexOf("<div class=\"icon\">", StringComparison.Ordinal)..];
        Assert.Contains(mark, icon);
    }

    [Fact]
    public void LocalizedDescription_ReadsTheResourceText()
    {
        Assert.Equal(PayZenvafenResources.PayQREnvironmentProduction, Describe(EnvironmentType.Production));
        Assert.Equal(PayZenvafenResources.PayQRPtcPrintCustomerSend, Describe(PtcPrintCustomer.Send));
        Assert.False(string.IsNullOrEmpty(Describe(PtcPrintCustomer.None)));
    }

    private static string Describe(Enum value)
    {
        var field = value.GetType().GetField(value.ToString())!;
        // Reads the member's DescriptionAttribute or a subclass of it; a member without one ends
        // in a NullReferenceException.
        return ((DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute))!).Description;
    }
}
