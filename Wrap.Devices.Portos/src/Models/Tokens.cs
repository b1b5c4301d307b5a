/*
 * Builds printable token objects for barcodes, logos, QR codes and page breaks, and parses token
 * strings back into them. Each token class names itself through Identifier and supplies its
 * settings as string key-value pairs from GetParameters, leaving out optional settings that equal
 * their defaults. TokenHelper.Parse reads the same pairs from a token string: it strips the SUB
 * delimiters, splits records on RS and keys from values on US, and dispatches on the lowercased
 * identifier to a per-type parser that fills in the same defaults. The defaults in each
 * constructor, each GetParameters check and each parser must therefore match, or a round trip
 * changes the token.
 */
using System;
using System.Collections.Generic;

namespace Wrap.Devices.Portos.Models
{
    /// <summary>
    /// Token, ktorý obsahuje <see cref="BarcodeToken" />.
    /// </summary>
    public class BarcodeToken : TextToken
    {
        public override TokenType Type => TokenType.Barcode;

        /// <summary>
        /// Must equal the label TokenHelper.Parse switches on, here barcode.
        /// </summary>
        protected override string Identifier => "barcode";

        /// <summary>
        /// Obsah <see cref="BarcodeToken" />.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// BarcodeType <see cref="BarcodeToken" />.
        /// </summary>
        public BarcodeType BarcodeType { get; set; }

        /// <summary>
        /// Pozícia, na ktorej tlačiť human readable interpretation dát z <see cref="BarcodeToken" />.
        /// </summary>
        public HriPosition HriPosition { get; set; }

        /// <summary>
        /// Výška v bodoch <see cref="BarcodeToken" />.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Šírka elementu v bodoch <see cref="BarcodeToken" />.
        /// </summary>
        public BarcodeElementWidth ElementWidth { get; set; }

        public BarcodeToken(string content, BarcodeType type, HriPosition hriPosition = HriPosition.None,
            int height = 60, BarcodeElementWidth elementWidth = BarcodeElementWidth.Semithin)
        {
            // A null content throws immediately; an empty string is accepted.
            this.Content = content ?? throw new ArgumentNullException(nameof(content));
            this.BarcodeType = type;
            this.HriPosition = hriPosition;
            this.Height = height;
            this.ElementWidth = elementWidth;
        }

        protected override Dictionary<string, string> GetParameters()
        {
            // Content and type are always emitted; type is the lowercased member name, e.g. Ean13
            // becomes ean13, which ParseBarcodeToken reads back case-insensitively.
            var parameters = new Dictionary<string, string>
            {
                ["content"] = this.Content,
                ["type"] = this.BarcodeType.ToString().ToLower()
            };

            if (this.HriPosition != HriPosition.None)
                parameters["hriPosition"] = this.HriPosition.ToString().ToLower();

            // 60 matches the constructor and ParseBarcodeToken default, so BarcodeToken("123",
            // BarcodeType.Ean13) produces only content and type, and parses back with height 60
            // and Semithin width.
            if (this.Height != 60)
                parameters["height"] = this.Height.ToString();

            // Width is written as its number, e.g. Thick as 6, because the parser casts an integer
            // back rather than parsing a name.
            if (this.ElementWidth != BarcodeElementWidth.Semithin)
                parameters["elementWidth"] = ((int)this.ElementWidth).ToString();

            return parameters;
        }
    }

    /// <summary>
    /// Token, ktorý obsahuje <see cref="LogoToken" />.
    /// </summary>
    public class LogoToken : TextToken
    {
        public override TokenType Type => TokenType.Logo;

        protected override string Identifier => "logo";

        /// <summary>
        /// Adresa loga <see cref="LogoToken" />.
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// Veľkosť loga <see cref="LogoToken" />.
        /// </summary>
        public LogoSize Size { get; set; }

        /// <summary>
        /// Zarovnanie loga <see cref="LogoToken" />.
        /// </summary>
        public TextAlignment Alignment { get; set; }

        public LogoToken(int address = 1, LogoSize size = LogoSize.Normal, TextAlignment alignment = TextAlignment.Center)
        {
            this.Address = address;
            this.Size = size;
            this.Alignment = alignment;
        }

        protected override Dictionary<string, string> GetParameters()
        {
            var parameters = new Dictionary<string, string>();

            // Each check mirrors a default in the constructor and in ParseLogoToken (address 1,
            // Normal, Center), so a default logo yields an empty parameter set.
            if (this.Address != 1)
                parameters["address"] = this.Address.ToString();

            if (this.Size != LogoSize.Normal)
                parameters["size"] = this.Size.ToString().ToLower();

            if (this.Alignment != TextAlignment.Center)
                parameters["alignment"] = this.Alignment.ToString().ToLower();

            return parameters;
        }
    }

    /// <summary>
    /// Token, ktorý obsahuje <see cref="QrToken" />.
    /// </summary>
    public class QrToken : TextToken
    {
        public override TokenType Type => TokenType.Qr;

        protected override string Identifier => "qr";

        /// <summary>
        /// Obsah <see cref="QrToken" />.
        /// </summary>
        public string Content { get; set; }

        public QrToken(string content)
        {
            // Content is required by both this constructor and ParseQrToken; a QR token has no
            // other setting.
            this.Content = content ?? throw new ArgumentNullException(nameof(content));
        }

        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                ["content"] = this.Content
            };
        }
    }

    /// <summary>
    /// Token týkajúci sa <see cref="PageBreakToken" />.
    /// </summary>
    public class PageBreakToken : TextToken
    {
        public override TokenType Type => TokenType.PageBreak;

        protected override string Identifier => "pagebreak";

        /// <summary>
        /// A page break carries no settings, and Parse builds it without reading any parameters, so
        /// extra ones are ignored.
        /// </summary>
        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Pomocná trieda pre parsovanie tokenov.
    /// </summary>
    public static class TokenHelper
    {
        /// <summary>
        /// Parsuje token string na <see cref="TextToken" />.
        /// </summary>
        /// <param name="tokenString">String obsahujúci token.</param>
        /// <returns><see cref="TextToken" />.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static TextToken Parse(string tokenString)
        {
            // Null and empty input both throw ArgumentNullException.
            if (string.IsNullOrEmpty(tokenString))
                throw new ArgumentNullException(nameof(tokenString));

            // Only the first and last characters are checked here; the Trim below then strips
            // every leading and trailing SUB, not just one pair.
            if (!tokenString.StartsWith(TokenChars.SUB) || !tokenString.EndsWith(TokenChars.SUB))
                throw new ArgumentException("Token musí byť ohraničený SUB znakmi", nameof(tokenString));

            // Odstránime SUB znaky a rozdelíme podľa Record Separator (ASCII 30)
            var cleanToken = tokenString.Trim(TokenChars.SUB);
            var parts = cleanToken.Split(TokenChars.RS);

            if (parts.Length == 0)
                throw new ArgumentException("Token musí obsahovať identifikátor", nameof(tokenString));

            // Only the identifier is lowercased; parameter keys stay case-sensitive, so
            // hriPosition must be written exactly so.
            var identifier = parts[0].ToLower();
            var parameters = new Dictionary<string, string>();

            // Parsuj parametre (key-value páry oddelené Unit Separator)
            for (var i = 1; i < parts.Length; i++)
            {
                // A part without US gives an empty value, a repeated key keeps its last value, and
                // text after a second US in one part is dropped.
                var paramParts = parts[i].Split(TokenChars.US);
                var key = paramParts[0];
                var value = paramParts.Length > 1 ? paramParts[1] : string.Empty;
                parameters[key] = value;
            }

            // An unknown identifier throws; these labels must equal each class's Identifier for a
            // token to parse back into the same type.
            return identifier switch
            {
                "text" => ParseTextToken(parameters),
                "barcode" => ParseBarcodeToken(parameters),
                "logo" => ParseLogoToken(parameters),
                "qr" => ParseQrToken(parameters),
                "pagebreak" => new PageBreakToken(),
                _ => throw new ArgumentException($"Neznámy typ tokenu: {identifier}", nameof(tokenString))
            };
        }

        private static TextTextToken ParseTextToken(Dictionary<string, string> parameters)
        {
            if (!parameters.TryGetValue("content", out var content))
                throw new ArgumentException("Text token musí obsahovať content parameter");

            // format is a decimal integer cast straight to TextFormats; int.Parse throws
            // FormatException on non-numeric text, and the cast accepts numbers with no named
            // member.
            var format = parameters.ContainsKey("format")
                ? (TextFormats)int.Parse(parameters["format"])
                : TextFormats.None;

            // Alignment defaults to Left here but to Center in ParseLogoToken. Enum.Parse ignores
            // case and also accepts numeric strings; an unknown name throws ArgumentException.
            var alignment = parameters.ContainsKey("alignment")
                ? Enum.Parse<TextAlignment>(parameters["alignment"], true)
                : TextAlignment.Left;

            return new TextTextToken(content, format, alignment);
        }

        private static BarcodeToken ParseBarcodeToken(Dictionary<string, string> parameters)
        {
            if (!parameters.TryGetValue("content", out var content))
                throw new ArgumentException("Barcode token musí obsahovať content parameter");

            // type has no default, so a barcode token without it is rejected, while the other
            // three settings fall back to HriPosition.None, 60 and Semithin.
            if (!parameters.ContainsKey("type"))
                throw new ArgumentException("Barcode token musí obsahovať type parameter");

            var barcodeType = Enum.Parse<BarcodeType>(parameters["type"], true);
            var hriPosition = parameters.ContainsKey("hriPosition")
                ? Enum.Parse<HriPosition>(parameters["hriPosition"], true)
                : HriPosition.None;
            var height = parameters.ContainsKey("height") ? int.Parse(parameters["height"]) : 60;
            // The integer is cast without a range check, so elementWidth 9 gives a
            // BarcodeElementWidth with no named member.
            var elementWidth = parameters.ContainsKey("elementWidth")
                ? (BarcodeElementWidth)int.Parse(parameters["elementWidth"])
                : BarcodeElementWidth.Semithin;

            return new BarcodeToken(content, barcodeType, hriPosition, height, elementWidth);
        }

        private static LogoToken ParseLogoToken(Dictionary<string, string> parameters)
        {
            // address is parsed as a decimal integer; missing keys take the same defaults that
            // LogoToken leaves out when writing.
            var address = parameters.ContainsKey("address") ? int.Parse(parameters["address"]) : 1;
            var size = parameters.ContainsKey("size")
                ? Enum.Parse<LogoSize>(parameters["size"], true)
                : LogoSize.Normal;
            var alignment = parameters.ContainsKey("alignment")
                ? Enum.Parse<TextAlignment>(parameters["alignment"], true)
                : TextAlignment.Center;

            return new LogoToken(address, size, alignment);
        }

        private static QrToken ParseQrToken(Dictionary<string, string> parameters)
        {
            if (!parameters.TryGetValue("content", out var content))
                throw new ArgumentException("QR token musí obsahovať content parameter");

            return new QrToken(content);
        }
    }
}
