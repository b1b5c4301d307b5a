using System.Globalization;
using System.Text;

namespace Wrap.Devices.PayZenvafen;

internal static class PaymeLinkUtil
{
    // --- Limity podľa oficiálnej špecifikácie ---
    public const int MaxCN = 70;     // názov príjemcu
    public const int MaxPI = 35;     // referencia platby
    public const int MaxMSG = 140;   // správa pre prijímateľa (v QR/linku)

    /// <summary>
    /// Zostaví URL pre PayMe odkaz s potrebnými parametrami platby.
    /// </summary>
    /// <param name="iban">IBAN účtu (povinné).</param>
    /// <param name="sumaEur">Suma platby v eurách.</param>
    /// <param name="creditorName">Názov príjemcu.</param>
    /// <param name="referencia">Referencia platby (voliteľné).</param>
    /// <param name="message">Správa pre príjemcu (voliteľné).</param>
    /// <param name="dueDate">Dátum splatnosti (voliteľné).</param>
    /// <param name="paymentLinkDomain">Doména pre PayMe odkaz (predvolene "https://payme.sk/").</param>
    /// <param name="enforce">Ak true, aplikuje obmedzenie dĺžky na všetky polia (predvolene true).</param>
    /// <param name="warnings">Výstupný reťazec s varovaniami o skrátení parametrov.</param>
    /// <returns>Vygenerovaný PayMe odkaz ako reťazec.</returns>
    /// <exception cref="Tools.MessageException">
    /// Ak <paramref name="iban"/> je neplatný alebo chýba.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// Ak <paramref name="creditorName"/> chýba.
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Ak <paramref name="sumaEur"/> je záporná.
    /// </exception>
    public static string BuildPaymeLink(string iban,
        decimal sumaEur,
        string creditorName,
        out string warnings,
        string? referencia = null,
        DateTime? dueDate = null,
        string? message = null,
        string paymentLinkDomain = "https://payme.sk/",
        bool enforce = true)
    {
        warnings = string.Empty;
        StringBuilder warn = new();

        // ---- Validácia/limity ----
        string normIban = NormalizeIbanOrThrow(iban);
        // The result is not used. A bad checksum surfaces as the exception thrown inside the call.
        IbanIsValid(normIban);

        if (string.IsNullOrWhiteSpace(creditorName))
            throw new ArgumentException("CN (názov príjemcu) je povinný.", nameof(creditorName));
        creditorName = creditorName.Trim();

        // Whitespace-only reference and message are treated as absent, and this happens before
        // truncation, so they are never added as blank fields.
        referencia = string.IsNullOrWhiteSpace(referencia) ? null : referencia!.Trim();
        message = string.IsNullOrWhiteSpace(message) ? null : message!.Trim();

        // ---- skracovanie parametrov na povolenú dĺžku ----
        if (enforce)
        {
            // Truncation runs after trimming, so limits count only the meaningful characters. For
            // example, an 80-character name is cut to 70 and the warning "CN: skrátené na 70
            // znakov." is recorded.
            creditorName = TruncateIfNeeded("CN", creditorName, MaxCN, warn);
            if (referencia != null) referencia = TruncateIfNeeded("PI", referencia, MaxPI, warn);
            if (message != null) message = TruncateIfNeeded("MSG", message, MaxMSG, warn);
        }

        // Sumu formátujeme s bodkou 
        if (sumaEur < 0) throw new ArgumentOutOfRangeException(nameof(sumaEur));
        // Invariant culture with "0.00" always writes a dot and exactly two decimals. For example,
        // 39.9 becomes "39.90", and zero becomes "0.00".
        string am = sumaEur.ToString("0.00", CultureInfo.InvariantCulture);

        string? dtStr = dueDate.HasValue ? dueDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : null;

        // ---- Build query string (ASCII, URL-encoded) ----
        StringBuilder sb = new();

        void Add(string key, string? val)
        {
            // Null or empty values are skipped, so optional parameters never appear in the query.
            // V, IBAN, AM and CC are always present.
            if (string.IsNullOrEmpty(val)) return;
            if (sb.Length > 0) sb.Append('&');
            // EscapeDataString – medzery/znaky sa zakódujú korektne
            sb.Append(key).Append('=').Append(Uri.EscapeDataString(val));
        }

        Add("V", "1");
        Add("IBAN", normIban);
        Add("AM", am);
        Add("CC", "EUR");
        Add("CN", creditorName);
        Add("DT", dtStr);
        Add("PI", referencia);
        Add("MSG", message);

        warnings = warn.ToString();

        // ---- Final URL ----
        string baseUrl = paymentLinkDomain.TrimEnd('/');
        return $"{baseUrl}/?{sb}";
    }

    /// <summary>
    /// Zostaví URL pre PayMe odkaz v2 (v špecifikácii nemá VS – preto je povinný referenčný číslo).
    /// </summary>
    /// <param name="iban">IBAN účtu (povinné).</param>
    /// <param name="sumaEur">Suma platby v eurách.</param>
    /// <param name="creditorName">Názov príjemcu.</param>
    /// <param name="referencia">Referencia platby - povinné pre /m.</param>
    /// <param name="message">Správa pre príjemcu (voliteľné).</param>
    /// <param name="paymentLinkDomain">Doména PayMe (predvolene "https://payme.sk").</param>
    /// <param name="schemeId">Identifikátor schémy (predvolene "PME").</param>
    /// <param name="enforce">Ak true, aplikuje obmedzenie dĺžky na všetky polia (predvolene true).</param>
    /// <param name="warnings">Výstupný reťazec s varovaniami o skrátení parametrov.</param>
    /// <returns>Vygenerovaný PayMe odkaz v špecifickom formáte.</returns>
    /// <exception cref="Tools.MessageException">
    /// Ak <paramref name="iban"/> je neplatný alebo chýba.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// Ak <paramref name="creditorName"/> alebo <paramref name="referencia"/> chýbajú.
    /// </exception>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Ak <paramref name="sumaEur"/> je záporná.
    /// </exception>
    public static string BuildPaymeLink2(
        string iban,
        decimal sumaEur,
        string creditorName,
        string referencia, // povinné pre /m
        out string warnings,
        string? message = null,
        string paymentLinkDomain = "https://payme.sk",
        string schemeId = "PME",
        bool enforce = true)
    {
        warnings = "";
        StringBuilder warn = new();

        // ---- Validácia/limity (rovnaké ako u "root" odkazu) ----
        string normIban = NormalizeIbanOrThrow(iban);
        IbanIsValid(normIban);

        if (string.IsNullOrWhiteSpace(creditorName))
            throw new ArgumentException("CN (názov príjemcu) je povinný.", nameof(creditorName));
        // In this form the reference is required, so it is rejected up front instead of being
        // silently omitted like in BuildPaymeLink.
        if (string.IsNullOrWhiteSpace(referencia))
            throw new ArgumentException("PI (referencia) je povinná pre /m.", nameof(referencia));

        creditorName = creditorName.Trim();
        referencia = referencia.Trim();
        message = string.IsNullOrWhiteSpace(message) ? null : message!.Trim();

        if (enforce)
        {
            creditorName = TruncateIfNeeded("CN", creditorName, MaxCN, warn);
            referencia = TruncateIfNeeded("PI", referencia, MaxPI, warn);
            if (message != null) message = TruncateIfNeeded("MSG", message, MaxMSG, warn);
        }

        if (sumaEur < 0) throw new ArgumentOutOfRangeException(nameof(sumaEur));
        string am = sumaEur.ToString("0.00", CultureInfo.InvariantCulture);

        // ---- Build path + query ----
        StringBuilder q = new();
        void Add(string key, string val)
        {
            if (q.Length > 0) q.Append('&');
            q.Append(key).Append('=').Append(Uri.EscapeDataString(val));
        }
        Add("IBAN", normIban);
        Add("AM", am);
        Add("CC", "EUR");
        Add("CN", creditorName);
        Add("PI", referencia);
        if (!string.IsNullOrWhiteSpace(message)) Add("MSG", message);

        warnings = warn.ToString();

        string baseUrl = paymentLinkDomain.TrimEnd('/');
        // The scheme id is escaped because it becomes a path segment. The default gives
        // "/2/m/PME".
        string path = "/2/m/" + Uri.EscapeDataString(schemeId); // /2/m/PME
        return $"{baseUrl}{path}?{q}";
    }

    /// <summary>
    /// Validuje IBAN reťazec, normalizuje ho na kompaktný formát a kontroluje dĺžku a základnú štruktúru.
    /// </summary>
    /// <param name="iban">IBAN reťazec na validáciu (môže obsahovať zástupné znaky ako medzeri).</param>
    /// <returns>Normalizovaný kompaktný IBAN reťazec (veľké písmená, bez oddeľovačov).</returns>
    /// <exception cref="Tools.MessageException">
    /// Ak <paramref name="iban"/> je prázdny, má zlú dĺžku alebo nezačína 2-písmenkovým kódom.
    /// </exception>
    internal static string NormalizeIbanOrThrow(string iban)
    {
        if (string.IsNullOrWhiteSpace(iban))
            throw new Tools.MessageException("IBAN je povinný.", nameof(iban));
        string compact = new string(iban.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        if (compact.Length < 15 || compact.Length > 34)
            throw new Tools.MessageException("IBAN musí mať 15–34 znakov.", nameof(iban));
        // The length check above guarantees at least 15 characters, so both indexes exist.
        if (compact.Length >= 2 && (!char.IsLetter(compact[0]) || !char.IsLetter(compact[1])))
            throw new Tools.MessageException("IBAN musí začínať kódom krajiny (2 písmená).", nameof(iban));
        return compact;
    }

    /// <summary>
    /// Validuje IBAN použitím 97 modulo kontroly (kontrola kontrolného súčtu).
    /// </summary>
    /// <param name="ibanCompact">Kompaktný IBAN reťazec (len znaky IBAN).</param>
    /// <returns>True, ak IBAN platí mod-97 kontrolu; false, ak je prázdny.</returns>
    /// <exception cref="Tools.MessageException">
    /// Ak <paramref name="ibanCompact"/> obsahuje neplatné znaky alebo neprejde mod-97 kontrolou.
    /// </exception>
    internal static bool IbanIsValid(string ibanCompact)
    {
        // Presun prvých 4 znakov na koniec a prevod na čísla (A=10..Z=35)
        if (string.IsNullOrEmpty(ibanCompact))
            return false;

        // Substring(4) is safe here because callers pass a value that NormalizeIbanOrThrow has
        // already checked to be at least 15 characters. Moving the country code and check digits
        // to the end is the standard mod-97 rearrangement.
        string rearranged = ibanCompact.Substring(4) + ibanCompact.Substring(0, 4);
        StringBuilder num = new StringBuilder(rearranged.Length * 2);

        foreach (char c in rearranged)
        {
            if (char.IsDigit(c))
                num.Append(c);
            else if (c >= 'A' && c <= 'Z')
                num.Append((c - 'A' + 10).ToString(CultureInfo.InvariantCulture));
            else
                throw new Tools.MessageException($"IBAN obsahuje neplatný znak '{c}'.", nameof(ibanCompact));
        }

        // Výpočet mod-97 po blokoch (aby sme sa vyhli overflow)
        string numeric = num.ToString();
        int blockSize = 9;
        int mod = 0;

        for (int offset = 0; offset < numeric.Length; offset += blockSize)
        {
            int len = Math.Min(blockSize, numeric.Length - offset);
            string chunk = mod.ToString(CultureInfo.InvariantCulture) + numeric.Substring(offset, len);
            // Each chunk is the previous remainder (at most 2 digits) followed by up to 9 new
            // digits. That is at most 11 digits, well inside ulong, so an IBAN of any length is
            // reduced without overflow.
            mod = (int)(ulong.Parse(chunk, CultureInfo.InvariantCulture) % 97);
        }

        // A valid IBAN leaves remainder 1. A wrong checksum throws rather than returning false;
        // false is returned only for empty input.
        if (mod == 1)
            return true;
        else
            throw new Tools.MessageException("Zle zadaný IBAN. Neplatný IBAN (mod-97).", nameof(ibanCompact));
    }

    /// <summary>
    /// Skráti hodnotu na maximálnu povolenú dĺžku a zaznamená varovanie do StringBuilder.
    /// </summary>
    /// <param name="field">Názov poľa (pre varovanie).</param>
    /// <param name="value">Reťazec na skráttenie.</param>
    /// <param name="max">Maximálna povolená dĺžka.</param>
    /// <param name="warn">StringBuilder pre zaznamenanie varovania.</param>
    /// <returns>Reťazec skrátený na <paramref name="max"/> znakov alebo pôvodný, ak je dĺžka vyhovujúca.</returns>
    private static string TruncateIfNeeded(string field, string value, int max, StringBuilder warn)
    {
        // Lengths are counted in UTF-16 chars. The warning lists one line per truncated field, and
        // the out parameter carries the warnings to the caller.
        if (value.Length <= max) return value;
        warn.AppendLine($"{field}: skrátené na {max} znakov.");
        return value.Substring(0, max);
    }
}
