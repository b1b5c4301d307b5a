using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Wrap.Device
{
    /// <summary>
    /// Dump výsledku validácie X.509 certifikátu (chain, algoritmus, usage)
    /// </summary>
    internal static class DumpCertInfoHelper
    {
        /// <summary>
        /// Vypíše súhrn o certifikáte (subject, issuer, thumbprint, algoritmus, súkromný kľúč, EKU, chain).
        /// </summary>
        internal static void DumpCertInfo(X509Certificate2 leaf, X509Certificate2Collection chain)
        {
            Console.WriteLine($"Subject: {leaf.Subject}");
            Console.WriteLine($"Issuer : {leaf.Issuer}");
            Console.WriteLine($"Thumb  : {leaf.Thumbprint}");
            Console.WriteLine($"Algo   : {leaf.PublicKey.Oid.FriendlyName}");
            Console.WriteLine($"HasKey : {leaf.HasPrivateKey}");

            // EKU (Client Auth?)
            var eku = leaf.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
            // This is false when the extension is missing.
            var usesClientAuth = eku?.EnhancedKeyUsages?.Cast<Oid>().Any(o => o.Value == "1.3.6.1.5.5.7.3.2") == true;
            Console.WriteLine($"EKU ClientAuth: {usesClientAuth}");

            // Chain
            using var chainObj = new X509Chain
            {
                ChainPolicy =
                {
                    RevocationMode = X509RevocationMode.NoCheck,         // bez P7B/CRL/OCSP
                    VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority
                }
            };
            // The supplied certificates are offered as intermediates.
            // AllowUnknownCertificateAuthority lets a chain that ends in an untrusted root still
            // report OK. Revocation is not checked.
            chainObj.ChainPolicy.ExtraStore.AddRange(chain);
            var ok = chainObj.Build(leaf);
            Console.WriteLine($"Chain OK: {ok}");
            // The status entries are listed even when Build returns true, because the allowed
            // flags can hide conditions that are still reported here.
            foreach (var el in chainObj.ChainStatus)
                Console.WriteLine($" - {el.Status}: {el.StatusInformation}");
        }
    }

    /// <summary>
    /// Pomocné nástroje pre PayBySquare (by square): kanonikalizácia, IBAN, CRC-32, LZMA, Base32Hex
    /// </summary>
    partial class PayBySquareUtil
    {
        /// <summary>
        /// Znaky Base32Hex používané v PayBySquare (0-9A-V)
        /// </summary>
        private const string Base32HexAlphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUV";

        /// <summary>
        /// Zostaví kanonické dáta pre payBySquare z EN16931 polí. Vráti polia oddelené tabulátorom (\t).
        /// </summary>
        public static string BuildPayBySquarePayload(
            string iban, decimal amountEur, string beneficiaryName, out string warnings,
            string invoiceId = null,
            string variableSymbol = null,
            string specificSymbol = null,
            string constantSymbol = null,
            string originatorsRef = null,
            string paymentNote = null,
            DateTime? dueDate = null,
            string bic = null,
            string beneficiaryAddress1 = null,
            string beneficiaryAddress2 = null,
            bool enforce = true,
            int version = 1)
        {
            warnings = "";
            var warn = new StringBuilder();

            // 1) Validácia/normalizácia
            var ibanNorm = NormalizeIbanOrThrow(iban);
            if (!IbanIsValid(ibanNorm))
                throw new ArgumentException("Neplatný IBAN (mod-97).", nameof(iban));

            // The name is checked before trimming, so a name made only of whitespace is rejected.
            // After that, Trim cannot produce an empty name.
            if (string.IsNullOrWhiteSpace(beneficiaryName))
                throw new ArgumentException("BeneficiaryName je povinný.", nameof(beneficiaryName));

            // trim
            invoiceId = string.IsNullOrWhiteSpace(invoiceId) ? null : invoiceId.Trim();
            variableSymbol = string.IsNullOrWhiteSpace(variableSymbol) ? null : variableSymbol.Trim();
            specificSymbol = string.IsNullOrWhiteSpace(specificSymbol) ? null : specificSymbol.Trim();
            constantSymbol = string.IsNullOrWhiteSpace(constantSymbol) ? null : constantSymbol.Trim();
            originatorsRef = string.IsNullOrWhiteSpace(originatorsRef) ? null : originatorsRef.Trim();
            paymentNote = string.IsNullOrWhiteSpace(paymentNote) ? null : paymentNote.Trim();
            bic = string.IsNullOrWhiteSpace(bic) ? null : bic.Trim();
            beneficiaryName = beneficiaryName.Trim();
            beneficiaryAddress1 = string.IsNullOrWhiteSpace(beneficiaryAddress1) ? null : beneficiaryAddress1.Trim();
            beneficiaryAddress2 = string.IsNullOrWhiteSpace(beneficiaryAddress2) ? null : beneficiaryAddress2.Trim();

            // více referencí najraz není povolené dokumentací - REF má přednost
            if (originatorsRef != null)
            {
                // Only one kind of reference may be sent. When REF is present, VS, KS and SS are
                // dropped and a warning is recorded, and REF is kept.
                if (variableSymbol != null || specificSymbol != null || constantSymbol != null)
                {
                    warn.AppendLine("REF: Zadaná aj OriginatorsReferenceInformation aj VS/KS/SS – VS/KS/SS boli vynulované podľa špecifikácie.");
                    variableSymbol = null; specificSymbol = null; constantSymbol = null;
                }
            }

            // enforcement délek iba když je to aktivované
            if (enforce)
            {
                // Truncation keeps the first max characters and records a warning; it never
                // throws. With enforce off, over-long values pass through unchanged.
                if (invoiceId != null) invoiceId = TruncateIfNeeded("INV", invoiceId, 10, warn);
                if (variableSymbol != null) variableSymbol = TruncateIfNeeded("VS", variableSymbol, 10, warn);
                if (specificSymbol != null) specificSymbol = TruncateIfNeeded("SS", specificSymbol, 10, warn);
                if (constantSymbol != null) constantSymbol = TruncateIfNeeded("KS", constantSymbol, 4, warn);
                if (originatorsRef != null) originatorsRef = TruncateIfNeeded("REF", originatorsRef, 35, warn);
                if (paymentNote != null) paymentNote = TruncateIfNeeded("MSG", paymentNote, 140, warn);
                if (bic != null) bic = TruncateIfNeeded("BIC", bic, 11, warn);
                if (beneficiaryName != null) beneficiaryName = TruncateIfNeeded("BN", beneficiaryName, 70, warn);
                if (beneficiaryAddress1 != null) beneficiaryAddress1 = TruncateIfNeeded("BA1", beneficiaryAddress1, 70, warn);
                if (beneficiaryAddress2 != null) beneficiaryAddress2 = TruncateIfNeeded("BA2", beneficiaryAddress2, 70, warn);
            }

            // 2) Sumách částky a dátumu
            if (amountEur < 0) throw new ArgumentOutOfRangeException(nameof(amountEur));
            // A zero amount is emitted as an empty field, not "0.00". The invariant culture
            // guarantees a dot as the separator, e.g. 1234.5m gives "1234.50".
            var amountStr = amountEur == 0m ? "" : amountEur.ToString("0.00", CultureInfo.InvariantCulture); // decimálny oddelovač má špecifikovanú bodku
            // The date is formatted without separators, e.g. 2024-03-05 becomes "20240305". A null
            // date gives an empty field.
            var dueDateStr = dueDate is null ? null : dueDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);

            // 3) Sestavení polí
            List<string?> fields;
            // Version 2 places the beneficiary at positions 30–32, with empty slots in between.
            // Every other version value uses the 19-field layout.
            if (version == 2)
            {
                fields = new List<string?>(33)
                {
                    invoiceId,              // 0 INV						P(010)     Variabilný/invoice number
                    "1",                    // 1 Invoice = 1			    P(1)
                    "1",                    // 2 Instruction = 1			P(1)
                    amountStr,              // 3 Totals.Due				    N(13)      "0.00" alebo "123.45"
                    "EUR",                  // 4 Currency				    P(3)       "EUR"
                    dueDateStr,             // 5 PaymentDueDate			    D(8)       "YYYYMMDD"
                    variableSymbol,         // 6 VS						    N(10)      max 10 znakov
                    constantSymbol,         // 7 KS						    N(4)       max 4 znaky
                    specificSymbol,         // 8 SS						    N(10)      max 10 znakov
                    originatorsRef,         // 9 REF						AN(35)     Variabilný symbol alt. referencia
                    paymentNote,            // 10 MSG					    AN(140)    poznámka
                    "1",                    // 11 Bankový účet			    1
                    ibanNorm,               // 12 IBAN					    P(34)
                    bic,                    // 13 BIC                       AN(11)     8–11 znakov, voliteľné
                    "0",                    // 14 StandingOrderExt			0
                    null,                   // 15
                    null,                   // 16 YourReference				AN(35)
                    null,                   // 17 YourVATRegNo				AN(20)
                    null,                   // 18 ClientCode				AN(35)
                    "0",                    // 19 DirectDebitExt			0
                    null,                   // 20
                    null,                   // 21
                    null,                   // 22
                    null,                   // 23
                    null,                   // 24
                    null,                   // 25
                    null,                   // 26
                    null,                   // 27
                    null,                   // 28
                    null,                   // 29

                    // Beneficiary
                    beneficiaryName,        // 30 Obchodný názov       AN(70)
                    beneficiaryAddress1,    // 31 Adresa 1              AN(70) Ulica + č.
                    beneficiaryAddress2     // 32 Adresa 2              AN(70) PSČ + mesto
                };
            }
            else
            {
                fields = new List<string?>(33)
                {
                invoiceId,            // 0 INV	    P(010)     Variabilný/invoice number
                "1",                  // 1 Invoice = 1			    P(1)
                "1",                  // 2 Instruction = 1			P(1)
                amountStr,            // 3 Totals.Due				    N(13)      "0.00" alebo "123.45"
                "EUR",                // 4 Currency				    P(3)       "EUR"
                dueDateStr,           // 5 PaymentDueDate			    D(8)       "YYYYMMDD"
                variableSymbol,       // 6 VS						    N(10)      max 10 znakov
                constantSymbol,       // 7 KS						    N(4)       max 4 znaky
                specificSymbol,       // 8 SS						    N(10)      max 10 znakov
                originatorsRef,       // 9 REF						AN(35)     Variabilný symbol alt. referencia
                paymentNote,          // 10 MSG					    AN(140)    poznámka
                "1",                  // 11 Bankový účet			    1
                ibanNorm,             // 12 IBAN					    P(34)
                bic,                  // 13 BIC                       AN(11)     8–11 znakov, voliteľné
                "0",                  // 14 StandingOrderExt			0
                "0",                  // 15 Báza faktúry			    "0"
                beneficiaryName,      // 16 Obchodný názov			AN(70)
                beneficiaryAddress1,  // 17 Adresa 1		            AN(70) Ulica + č.
                beneficiaryAddress2   // 18 Adresa 2		            AN(70) PSČ + mesto
                };
            }

            // orezanie posledních prázdných polí
            while (fields.Count > 0 && string.IsNullOrEmpty(fields[fields.Count - 1]))
                fields.RemoveAt(fields.Count - 1);

            // 4) Zostav kanonickú sekvenciu
            var seq = string.Join("\t", fields);
            // An over-long sequence only adds a warning; the payload is still returned.
            if (seq.Length > 550)
                warn.AppendLine($"SEQ: Dĺžka dát ({seq.Length}) presahuje odporúčaný limit 550 znakov pre QR.");

            // warnings is set to "" at the start so the out parameter always has a value. It is
            // replaced with the collected text only on a successful return.
            warnings = warn.ToString();
            return seq;
        }

        /// <summary>
        /// Zostaví kanonické dáta pre payBySquare z EN16931 polí. Vráti polia oddelené tabulátorom (\t).
        /// </summary>
        public static string BuildPayBySquarePayloadX(
            string iban, decimal amountEur, string beneficiaryName, out string warnings,
            string? invoiceId = null,
            string? variableSymbol = null,
            string? specificSymbol = null,
            string? constantSymbol = null,
            string? originatorsRef = null,
            string? paymentNote = null,
            DateTime? dueDate = null,
            string? bic = null,
            string? beneficiaryAddress1 = null,
            string? beneficiaryAddress2 = null,
            bool enforce = true)
        {
            warnings = "";
            var warn = new StringBuilder();

            // 1) Validácia/normalizácia
            var ibanNorm = NormalizeIbanOrThrow(iban);
            if (!IbanIsValid(ibanNorm))
                throw new ArgumentException("Neplatný IBAN (mod-97).", nameof(iban));

            if (string.IsNullOrWhiteSpace(beneficiaryName))
                throw new ArgumentException("BeneficiaryName je povinný.", nameof(beneficiaryName));

            // trim
            invoiceId = string.IsNullOrWhiteSpace(invoiceId) ? null : invoiceId.Trim();
            variableSymbol = string.IsNullOrWhiteSpace(variableSymbol) ? null : variableSymbol.Trim();
            specificSymbol = string.IsNullOrWhiteSpace(specificSymbol) ? null : specificSymbol.Trim();
            constantSymbol = string.IsNullOrWhiteSpace(constantSymbol) ? null : constantSymbol.Trim();
            originatorsRef = string.IsNullOrWhiteSpace(originatorsRef) ? null : originatorsRef.Trim();
            paymentNote = string.IsNullOrWhiteSpace(paymentNote) ? null : paymentNote.Trim();
            bic = string.IsNullOrWhiteSpace(bic) ? null : bic.Trim();
            beneficiaryName = beneficiaryName.Trim();
            beneficiaryAddress1 = string.IsNullOrWhiteSpace(beneficiaryAddress1) ? null : beneficiaryAddress1.Trim();
            beneficiaryAddress2 = string.IsNullOrWhiteSpace(beneficiaryAddress2) ? null : beneficiaryAddress2.Trim();

            // enforcement délek iba když je to aktivované
            if (enforce)
            {
                if (invoiceId != null) invoiceId = TruncateIfNeeded("INV", invoiceId, 10, warn);
                if (variableSymbol != null) variableSymbol = TruncateIfNeeded("VS", variableSymbol, 10, warn);
                if (specificSymbol != null) specificSymbol = TruncateIfNeeded("SS", specificSymbol, 10, warn);
                if (constantSymbol != null) constantSymbol = TruncateIfNeeded("KS", constantSymbol, 4, warn);
                if (originatorsRef != null) originatorsRef = TruncateIfNeeded("REF", originatorsRef, 35, warn);
                if (paymentNote != null) paymentNote = TruncateIfNeeded("MSG", paymentNote, 140, warn);
                if (bic != null) bic = TruncateIfNeeded("BIC", bic, 11, warn);
                if (beneficiaryName != null) beneficiaryName = TruncateIfNeeded("BN", beneficiaryName, 70, warn);
                if (beneficiaryAddress1 != null) beneficiaryAddress1 = TruncateIfNeeded("BA1", beneficiaryAddress1, 70, warn);
                if (beneficiaryAddress2 != null) beneficiaryAddress2 = TruncateIfNeeded("BA2", beneficiaryAddress2, 70, warn);
            }

            // 2) Sumách částky a dátumu
            if (amountEur < 0) throw new ArgumentOutOfRangeException(nameof(amountEur));
            var amountStr = amountEur == 0m ? "" : amountEur.ToString("0.00", CultureInfo.InvariantCulture); // decimálny oddelovač má špecifikovanú bodku
            var dueDateStr = dueDate is null ? null : dueDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);

            // 3) Sestavení polí
            var fields = new List<string?>
            {
                // Payment content
                /* VMemo   */ invoiceId,        // 0
                /* PmtType */ "1",              // 1 báza platby = faktúra
                /* Payload */ "1",              // 2 Súvislá platba
                /* Amount  */ amountStr,        // 3 
                /* Currency*/ "EUR",            // 4 ISO 4217
                /* dueDate */ dueDateStr,       // 5 optional

                /* VS */ variableSymbol,        // 6 
                /* KS */ constantSymbol,        // 7
                /* SS */ specificSymbol,        // 8
                /* REF*/ originatorsRef,        // 9
                /* MSG*/ paymentNote,           // 10

                // Bankový účet
                /* Kind of account */ "1",      // 11 (IBAN)
                /* IBAN    */ ibanNorm,         // 12

                 /* BIC                     */ bic,                     // 13
                /* standingOrderExt        */ "0",                     // 14
                /* directDebitExt          */ "0",                     // 15

                // Beneficiary
                /* BeneficiaryName    */ beneficiaryName,     // 16
                /* Adresa 1           */ beneficiaryAddress1, // 17
                /* Adresa 2           */ beneficiaryAddress2  // 18
            };

            // orezanie posledních prázdných polí
            while (fields.Count > 0 && string.IsNullOrEmpty(fields[fields.Count - 1]))
                fields.RemoveAt(fields.Count - 1);

            // 4) Zostav kanonickú sekvenciu
            var seq = string.Join("\t", fields);
            if (seq.Length > 550)
                warn.AppendLine($"SEQ: Dĺžka dát ({seq.Length}) presahuje odporúčaný limit 550 znakov pre QR.");

            warnings = warn.ToString();
            return seq;
        }

        /// <summary>
        /// Z kanonické sekvence vytvoří BSQR text (Base32Hex(LZMA(CRC32 + payload))).
        /// </summary>
        public static string EncodePayBySquareToBsqr(string fieldSequenceUtf8)
        {
            // An empty string is allowed. It encodes a 4-byte CRC with no payload.
            if (fieldSequenceUtf8 == null) throw new ArgumentNullException(nameof(fieldSequenceUtf8));

            // 1) UTF-8 data
            var dataBytes = Encoding.UTF8.GetBytes(fieldSequenceUtf8);

            // 2) CRC32 (little endian)
            uint crc = Crc32.Compute(dataBytes);
            byte[] crcAndData;
            using (var ms = new MemoryStream())
            {
                // BitConverter uses the machine's byte order. The decoder reads the value back
                // with BitConverter.ToUInt32, so both sides stay consistent on the same platform.
                var crcLe = BitConverter.GetBytes(crc); // LE
                ms.Write(crcLe, 0, crcLe.Length);
                // The CRC is written ahead of the payload, so compression covers the CRC together
                // with the text. DecodePayBySquare relies on this order: it decompresses first and
                // only then splits off the first 4 bytes.
                ms.Write(dataBytes, 0, dataBytes.Length);
                crcAndData = ms.ToArray();
            }

            // 3) LZMA SDK raw blok
            var lzmaSdkBytes = LzmaCompressWithHeader(crcAndData);

            // 4) By Square prefix (0x0000)
            var byBytes = new byte[2]; // 0x00 0x00
            // The two zero bytes go in front of the compressed block. DecodePayBySquare rejects
            // any input whose first two bytes are not both 0x00.
            var bySquareBytes = new byte[byBytes.Length + lzmaSdkBytes.Length];
            Buffer.BlockCopy(byBytes, 0, bySquareBytes, 0, byBytes.Length);
            Buffer.BlockCopy(lzmaSdkBytes, 0, bySquareBytes, byBytes.Length, lzmaSdkBytes.Length);

            // 5) Base32Hex bez paddingu
            return Base32HexEncode(bySquareBytes);
        }

        /// <summary>
        /// Encode a byte array to a string using a custom base32hex alphabet
        /// </summary>
        /// <param name="data">The byte array to encode</param>
        /// <returns>The encoded string without padding characters</returns>
        private static string Base32HexEncode(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            var result = new StringBuilder();
            int bitBuffer = 0; // Buffer for collecting bits
            int bitCount = 0;  // Number of bits in buffer

            foreach (byte b in data)
            {
                // Add byte to bit buffer
                bitBuffer = (bitBuffer << 8) | b;
                bitCount += 8;

                // Process 5 bits at a time
                while (bitCount >= 5)
                {
                    int bits = (bitBuffer >> (bitCount - 5)) & 0x1F; // Extract 5 bits
                    bitCount -= 5;

                    // Map to alphabet character
                    result.Append(Base32HexAlphabet[bits]);
                }
            }

            // Process remaining bits
            if (bitCount > 0)
            {
                // The last partial group is padded with zero bits on the right. For example, 2
                // bytes give 16 bits, which become three full characters (15 bits) plus one bit
                // padded to a fourth character. So the output has ceil(8·n/5) characters and no
                // '=' padding.
                int bits = (bitBuffer << (5 - bitCount)) & 0x1F;
                result.Append(Base32HexAlphabet[bits]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Normalizuje IBAN: odstráni medzery a overí, že začína kódom krajiny (dva písmená)
        /// </summary>
        private static string NormalizeIbanOrThrow(string iban)
        {
            if (string.IsNullOrWhiteSpace(iban)) throw new ArgumentException("IBAN je povinný.", nameof(iban));
            var cleaned = new string(iban.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            // The length is checked after spaces and other non-alphanumeric characters are
            // removed, and after upper-casing. So "sk31 1200 …" is accepted in any spacing.
            if (cleaned.Length < 15 || cleaned.Length > 34) // IBAN je vždy 15 až 34 znakov
                throw new ArgumentException("IBAN musí mať 15–34 znakov.", nameof(iban));
            // The first two characters must be letters. The mod-97 check later rejects any other
            // character.
            if (!(char.IsLetter(cleaned[0]) && char.IsLetter(cleaned[1]))) // IBAN = 2 písmená (kód krajiny)
                throw new ArgumentException("IBAN musí začínať kódom krajiny (2 písmená).", nameof(iban));
            return cleaned;
        }

        /// <summary>
        /// Overí IBAN pomocou mod-97 pravidla
        /// </summary>
        private static bool IbanIsValid(string ibanCompact)
        {
            if (string.IsNullOrEmpty(ibanCompact)) return false;

            // Moves the country code and check digits behind the account part, as the mod-97 rule
            // requires. For "SK31…" the string "SK31" goes to the end before the letters are
            // turned into digits.
            var rearranged = ibanCompact[4..] + ibanCompact[..4];
            var sb = new StringBuilder(rearranged.Length * 2);
            foreach (var ch in rearranged)
            {
                // Each letter becomes two digits (A=10 … Z=35), so the numeric string can be up to
                // twice as long as the input. The builder is sized for that.
                if (char.IsDigit(ch)) sb.Append(ch); // 0-9 
                else if (ch >= 'A' && ch <= 'Z') // písmená A-Z konvertujeme na čísla 10-35
                    sb.Append((ch - 'A' + 10).ToString(CultureInfo.InvariantCulture));
                else return false;
            }
            var numeric = sb.ToString();
            const int blockSize = 9;
            var remainder = 0;
            // The number is reduced in blocks of nine digits so that no big-integer type is
            // needed. The carried remainder has at most two digits, so each parsed part has at
            // most 11 digits and fits easily in a ulong.
            for (var i = 0; i < numeric.Length; i += blockSize)
            {
                var take = Math.Min(blockSize, numeric.Length - i);
                var part = remainder.ToString(CultureInfo.InvariantCulture) + numeric.Substring(i, take);
                remainder = (int)(ulong.Parse(part, CultureInfo.InvariantCulture) % 97UL);
            }
            // A valid IBAN leaves a remainder of exactly 1. Any other value, including 0, fails.
            return remainder == 1;
        }

        /// <summary>
        /// Pokud hodnota překročí limit, zkrátí ji a poznamená varování.
        /// </summary>
        private static string? TruncateIfNeeded(string field, string? value, int max, StringBuilder warn)
        {
            // value must not be null. Every caller checks for null before calling.
            if (value.Length <= max) return value;
            warn.AppendLine($"{field}: skrátené na {max} znakov.");
            return value[..max];
        }

        /// <summary>
        /// Dekóduje by square Base32HEX reťazec vo formáte BSQR na pôvodný text s EN 16931 elementami
        /// </summary>
        /// <param name="bsqrText">Base32HEX reťazec obsahujúci payBySquare dáta</param>
        /// <returns>Pôvodný text s invoice (EN16931) elementami</returns>
        /// <exception cref="ArgumentNullException">Ak je vstupný reťazec null</exception>
        /// <exception cref="FormatException">Ak vstupný reťazec nie je validný Base32HEX reťazec</exception>
        /// <exception cref="InvalidOperationException">Ak by square hlavička nie je správna alebo dekompresia zlyhala</exception>
        public static string DecodePayBySquare(string bsqrText)
        {
            if (string.IsNullOrEmpty(bsqrText))
                throw new ArgumentNullException(nameof(bsqrText));

            // 1. Dekódovanie Base32HEX
            byte[] bySquareBytes = Base32HexDecode(bsqrText);

            // 2. Kontrola by square hlavičky (prvé 2 bajty musia byť 0x00 0x00)
            if (bySquareBytes.Length < 2 || bySquareBytes[0] != 0x00 || bySquareBytes[1] != 0x00)
                throw new InvalidOperationException("Neplatná by square hlavička.");

            // Extrahovanie LZMA SDK bloku (vynechanie prvých 2 bajtov)
            byte[] lzmaSdkBytes = new byte[bySquareBytes.Length - 2];
            Buffer.BlockCopy(bySquareBytes, 2, lzmaSdkBytes, 0, lzmaSdkBytes.Length);

            // 3. Dekomprimovanie LZMA
            byte[] crcAndData = LzmaDecompressWithHeader(lzmaSdkBytes);

            // 4. Oddelenie CRC32 (prvé 4 bajty sú CRC32 v litle endian)
            if (crcAndData.Length < 4)
                throw new InvalidOperationException("Dekomprimované dáta sú príliš krátke na to, aby obsahovali CRC32.");

            byte[] crcReceivedBytes = new byte[4];
            Buffer.BlockCopy(crcAndData, 0, crcReceivedBytes, 0, 4);
            uint crcReceived = BitConverter.ToUInt32(crcReceivedBytes, 0);

            // Oddelenie payBySquare dát (zostáva po odstránení CRC32)
            byte[] dataBytes = new byte[crcAndData.Length - 4];
            Buffer.BlockCopy(crcAndData, 4, dataBytes, 0, dataBytes.Length);

            // 5. Kontrola CRC32
            uint crcCalculated = Crc32.Compute(dataBytes);
            if (crcReceived != crcCalculated)
                throw new InvalidOperationException($"Chyba CRC32. Očakávané: {crcReceived}, Vypočítané: {crcCalculated}.");

            // Prevod dát na text
            return Encoding.UTF8.GetString(dataBytes);
        }

        /// <summary>
        /// Dekomprimuje LZMA komprimované dáta s hlavičkou, ktorá obsahuje veľkosť dekomprimovaných dát
        /// </summary>
        /// <param name="input">Vstupné dáta s hlavičkou</param>
        /// <returns>Dekomprimované dáta</returns>
        /// <exception cref="ArgumentNullException">Ak je vstupné pole null</exception>
        /// <exception cref="ArgumentException">Ak je dĺžka vstupu príliš krátka</exception>
        /// <exception cref="InvalidOperationException">Ak dekompresia zlyhala</exception>
        public static byte[] LzmaDecompressWithHeader(byte[] input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            if (input.Length < 2)
                throw new ArgumentException("Vstupné dáta sú príliš krátke na to, aby obsahovali hlavičku.", nameof(input));

            using (var inputStream = new MemoryStream(input))
            {
                // Načítanie dĺžky dekomprimovaných dát z hlavičky (2 bajty, little-endian)
                int uncompressedLength = inputStream.ReadByte() | (inputStream.ReadByte() << 8);
                if (uncompressedLength < 0)
                    throw new InvalidOperationException("Nepodarilo sa načítať veľkosť dekomprimovaných dát z hlavičky.");

                // Vytvorenie dekomprimotra s vlastnými vlastnosťami
                var decoder = new SevenZip.Compression.LZMA.Decoder();

                // Nastavenie LZMA vlastností: dictionary size (131072), lc=3, lp=0, pb=2
                byte[] properties = new byte[] { 0x5D, 0x00, 0x00, 0x02, 0x00 };
                decoder.SetDecoderProperties(properties);

                // Dekompresia
                using (var outputStream = new MemoryStream(uncompressedLength))
                {
                    // Získanie zostávajúcej časti vstupu pre dekompresiu
                    long remainingLength = inputStream.Length - inputStream.Position;
                    // The known output size bounds the decoder. The remaining input length
                    // excludes the two length bytes that were already consumed.
                    decoder.Code(inputStream, outputStream, remainingLength, uncompressedLength, null);
                    return outputStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Dekóduje Base32HEX reťazec na byte pole
        /// </summary>
        /// <param name="encoded">Base32HEX reťazec bez paddingu</param>
        /// <returns>Dekódované dáta ako byte pole</returns>
        /// <exception cref="ArgumentNullException">Ak je vstupný reťazec null</exception>
        /// <exception cref="FormatException">Ak vstupný reťazec obsahuje nepovolené znaky</exception>
        private static byte[] Base32HexDecode(string encoded)
        {
            if (encoded == null)
                throw new ArgumentNullException(nameof(encoded));

            // Vytvorenie lookup tabuľky pre rýchly prevod znakov na hodnoty
            var charToValue = new Dictionary<char, int>();
            for (int i = 0; i < Base32HexAlphabet.Length; i++)
            {
                // The table is built from the same alphabet as the encoder, so the two stay in
                // step.
                charToValue[Base32HexAlphabet[i]] = i;
            }

            using (var result = new MemoryStream())
            {
                int bitBuffer = 0;
                int bitCount = 0;

                // Prevod Base32HEX reťazca na byte pole
                string upperEncoded = encoded.ToUpperInvariant();
                foreach (char c in upperEncoded)
                {
                    if (!charToValue.TryGetValue(c, out int value))
                        throw new FormatException($"Neplatný znak v Base32Hex reťazci: '{c}'");

                    // Each character adds 5 bits, and a byte is emitted as soon as 8 are
                    // collected. Fewer than 8 bits left at the end are the zero padding added by
                    // the encoder, and they are dropped.
                    bitBuffer = (bitBuffer << 5) | value;
                    bitCount += 5;

                    if (bitCount >= 8)
                    {
                        byte b = (byte)(bitBuffer >> (bitCount - 8));
                        bitCount -= 8;
                        result.WriteByte(b);
                    }
                }

                return result.ToArray();
            }
        }

        /// CRC-32 s polynomem 0xEDB88320 - pro PayBySquare
        private static class Crc32
        {
            private const uint Poly = 0xEDB88320u;

            /// <summary>
            /// Vrací CRC32 hash pro daný vstup (UTF-8 bajty kanonické sekvence) jako uint
            /// </summary>
            public static uint Compute(byte[] data)
            {
                if (data == null) throw new ArgumentNullException(nameof(data));
                // This is the reflected CRC-32: the register starts at all ones, data is processed
                // least-significant bit first, and the result is inverted at the end. An empty
                // array yields 0.
                uint crc = 0xFFFFFFFFu;
                foreach (var b in data)
                {
                    uint cur = crc ^ b;
                    for (var i = 0; i < 8; i++)
                        cur = (cur & 1u) != 0 ? (cur >> 1) ^ Poly : (cur >> 1);
                    crc = cur;
                }
                return ~crc;
            }
        }
    } // class PayBySquareUtil
}
