/*
 * Checks PayBySquareUtil from payment data to code and back. It covers the tab-separated field
 * sequence, its validation, truncation warnings and version layouts, and encoding to base32hex and
 * decoding again. It also reads a code from another encoder, refuses damaged codes and captures
 * DumpCertInfoHelper's console output.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Wrap.Device;

namespace Wrap.Tests;

public class PayBySquareTests
{
    private const string Iban = "SK31 1200 0000 1987 4263 7541";

    // Made by the npm package bysquare 4.0.1 (encode with version 1.0.0, no deburr) from:
    // invoiceId FV2026001, payment order 49.9 EUR, VS 2026001, note "Objednavka 17",
    // IBAN SK3112000000198742637541, beneficiary "Kaviaren u Jana".
    private const string IndependentCode =
        "0006C00096DGTQIH63BD0LOFHKPIO1VT1ALLEU92TOLUL53T37KSH8123B6230HKG8K1CHMPK73U3SB8JL345OSUJ109AFTGCMQ144J6VJTLUOLQ1M6PUME8CDNA9BR6GJ3APHO82HFKP0L56R6193VVFBRG000";

    [Fact]
    public void BuildPayload_Version1_WritesTheFieldSequence()
    {
        var seq = PayBySquareUtil.BuildPayBySquarePayload(Iban, 1234.5m, " Jan Novák ", out var warnings,
            invoiceId: "FV1", variableSymbol: "123", dueDate: new DateTime(2024, 3, 5));

        // Traced: the IBAN loses its spaces, 1234.5 is written as 1234.50 and the due date as
        // 20240305, the variable symbol 123 sits at field 6, and the trimmed name ends the
        // sequence.
        Assert.Equal("FV1\t1\t1\t1234.50\tEUR\t20240305\t123\t\t\t\t\t1\tSK3112000000198742637541\t\t0\t0\tJan Novák", seq);
        Assert.Equal("", warnings);
    }

    [Fact]
    public void BuildPayload_RefusesBadInput()
    {
        // Check digits 32 instead of 31 fail the IBAN check, and so does a number without a
        // country prefix; a blank name is refused too, and a negative amount as out of range.
        Assert.Throws<ArgumentException>(() => PayBySquareUtil.BuildPayBySquarePayload("SK32 1200 0000 1987 4263 7541", 1m, "A", out _));
        Assert.Throws<ArgumentException>(() => PayBySquareUtil.BuildPayBySquarePayload("1234567890123456", 1m, "A", out _));
        Assert.Throws<ArgumentException>(() => PayBySquareUtil.BuildPayBySquarePayload(Iban, 1m, "  ", out _));
        Assert.Throws<ArgumentOutOfRangeException>(() => PayBySquareUtil.BuildPayBySquarePayload(Iban, -1m, "A", out _));
        Assert.Throws<ArgumentException>(() => PayBySquareUtil.BuildPayBySquarePayloadX("SK32 1200 0000 1987 4263 7541", 1m, "A", out _));
    }

    [Fact]
    public void BuildPayload_ReferenceDropsSymbols_AndLongFieldsAreTruncatedWithWarnings()
    {
        var seq = PayBySquareUtil.BuildPayBySquarePayload(Iban, 0m, new string('B', 80), out var warnings,
            variableSymbol: "1", constantSymbol: "0308", specificSymbol: "2", originatorsRef: "RF18539007547034");
        var fields = seq.Split('\t');

        // An amount of zero leaves field 3 empty. With an originator's reference, the variable,
        // constant and specific symbols are emptied and the reference takes field 9, with a REF
        // warning.
        Assert.Equal("", fields[3]);
        Assert.Equal(new[] { "", "", "", "RF18539007547034" }, fields[6..10]);
        // An 80-character name is cut to 70 at field 16 with a warning; with enforce off all 80
        // are kept and no warning is given.
        Assert.Equal(new string('B', 70), fields[16]);
        Assert.Contains("REF:", warnings);
        Assert.Contains("BN: skrátené na 70 znakov.", warnings);

        var kept = PayBySquareUtil.BuildPayBySquarePayload(Iban, 1m, new string('B', 80), out var none, enforce: false);
        Assert.EndsWith(new string('B', 80), kept);
        Assert.Equal("", none);
    }

    [Fact]
    public void BuildPayload_Version2_PlacesBeneficiaryAt30To32()
    {
        var fields = PayBySquareUtil.BuildPayBySquarePayload(Iban, 5m, "Firma", out _,
            beneficiaryAddress1: "Hlavná 1", beneficiaryAddress2: "811 01 Bratislava", version: 2).Split('\t');

        // Version 2 gives 33 fields, with the name and both address lines at 30 to 32. The X
        // variant puts the name and the first address line at 16 and 17 and ends there.
        Assert.Equal(33, fields.Length);
        Assert.Equal("0", fields[19]);
        Assert.Equal(new[] { "Firma", "Hlavná 1", "811 01 Bratislava" }, fields[30..]);

        var x = PayBySquareUtil.BuildPayBySquarePayloadX(Iban, 5m, "Firma", out _, beneficiaryAddress1: "Hlavná 1").Split('\t');
        Assert.Equal(new[] { "0", "0", "Firma", "Hlavná 1" }, x[14..]);
    }

    [Fact]
    public void EncodeThenDecode_GivesTheSequenceBack()
    {
        var seq = PayBySquareUtil.BuildPayBySquarePayload(Iban, 12.5m, "Jan Novák", out _, variableSymbol: "1234");
        var bsqr = PayBySquareUtil.EncodePayBySquareToBsqr(seq);

        Assert.Matches("^[0-9A-V]+$", bsqr);
        Assert.StartsWith("0004", bsqr); // two zero bytes, then the length 0x0039 little-endian
        Assert.Equal(seq, PayBySquareUtil.DecodePayBySquare(bsqr));
    }

    [Fact]
    public void Decode_ReadsACodeOfAnIndependentEncoder()
    {
        var fields = PayBySquareUtil.DecodePayBySquare(IndependentCode).Split('\t');

        Assert.Equal("FV2026001", fields[0]);
        // The other encoder wrote the amount as 49.9, and decoding returns that text as it is, not
        // padded to two decimals.
        Assert.Equal("49.9", fields[3]);
        Assert.Equal("2026001", fields[6]);
        Assert.Equal("Objednavka 17", fields[10]);
        Assert.Equal("SK3112000000198742637541", fields[12]);
        Assert.Equal("Kaviaren u Jana", fields[16]);
    }

    [Fact]
    public void Decode_RefusesBadHeaderCharacterAndCrc()
    {
        // A first character other than 0 is refused as a header error, and W, which lies outside
        // the base32hex alphabet, as a format error.
        Assert.Throws<InvalidOperationException>(() => PayBySquareUtil.DecodePayBySquare("1" + IndependentCode[1..]));
        Assert.Throws<FormatException>(() => PayBySquareUtil.DecodePayBySquare(IndependentCode[..10] + "W" + IndependentCode[11..]));

        var data = Encoding.UTF8.GetBytes("\t1\t1");
        // Four bytes that are not the data's CRC32 go ahead of the data. After compressing and
        // adding two zero header bytes, the code is built by hand, so the decoder reaches its CRC
        // check and must fail with a message starting Chyba CRC32.
        var wrongCrc = new byte[] { 1, 2, 3, 4 }.Concat(data).ToArray();
        var bytes = new byte[2].Concat(PayBySquareUtil.LzmaCompressWithHeader(wrongCrc)).ToArray();
        var ex = Assert.Throws<InvalidOperationException>(() => PayBySquareUtil.DecodePayBySquare(Base32Hex(bytes)));
        Assert.StartsWith("Chyba CRC32", ex.Message);
    }

    [Fact]
    public void DumpCertInfo_PrintsSubjectKeyUsageAndChain()
    {
        using var key = ECDsa.Create();
        var request = new CertificateRequest("CN=Pokladnica", key, HashAlgorithmName.SHA256);
        // The extended key usage carries the client authentication OID, and the validity runs from
        // a day ago to a day ahead so the certificate is current.
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
        using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var output = new StringWriter();
        var original = Console.Out;
        // DumpCertInfo writes to the console; the writer is restored in finally so a failing call
        // cannot leave later output redirected.
        Console.SetOut(output);
        try
        {
            DumpCertInfoHelper.DumpCertInfo(cert, new X509Certificate2Collection());
        }
        finally
        {
            Console.SetOut(original);
        }

        var text = output.ToString();
        Assert.Contains("Subject: CN=Pokladnica", text);
        Assert.Contains("HasKey : True", text);
        Assert.Contains("EKU ClientAuth: True", text);
        Assert.Contains("Chain OK: True", text);
    }

    /// <summary>
    /// Packs the bytes as a bit string, pads it with zeros to a multiple of 5, and maps each 5 bits
    /// to 0-9A-V with no = padding. For example, two zero bytes give 16 bits, padded to 20, which
    /// gives 0000.
    /// </summary>
    private static string Base32Hex(byte[] data)
    {
        var bits = string.Concat(data.Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));
        bits = bits.PadRight((bits.Length + 4) / 5 * 5, '0');
        return string.Concat(Enumerable.Range(0, bits.Length / 5).Select(i => "0123456789ABCDEFGHIJKLMNOPQRSTUV"[Convert.ToInt32(bits.Substring(i * 5, 5), 2)]));
    }
}
