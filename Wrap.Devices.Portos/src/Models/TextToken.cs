using System.Text;

namespace Wrap.Devices.Portos.Models
{
    /// <summary>
    /// A print token: text that the Portos printer reads as a command, written as
    /// SUB identifier (RS key US value)* SUB with the control characters of <see cref="TokenChars"/>.
    /// </summary>
    public abstract class TextToken
    {
        public abstract TokenType Type { get; }

        protected abstract string Identifier { get; }

        protected abstract Dictionary<string, string> GetParameters();

        public override string ToString()
        {
            var builder = new StringBuilder().Append(TokenChars.SUB).Append(Identifier);
            foreach (var parameter in GetParameters())
                builder.Append(TokenChars.RS).Append(parameter.Key).Append(TokenChars.US).Append(parameter.Value);
            return builder.Append(TokenChars.SUB).ToString();
        }

        public static TextTextToken Create(string content, TextFormats format = TextFormats.None, TextAlignment alignment = TextAlignment.Left)
            => new(content, format, alignment);

        public static QrToken CreateQr(string content) => new(content);

        public static BarcodeToken CreateBarcode(string content, BarcodeType type, HriPosition hriPosition = HriPosition.None,
            int height = 60, BarcodeElementWidth elementWidth = BarcodeElementWidth.Semithin)
            => new(content, type, hriPosition, height, elementWidth);
    }

    /// <summary>
    /// Token s textom: obsah, formát (ako číslo) a zarovnanie.
    /// </summary>
    public class TextTextToken : TextToken
    {
        public TextTextToken(string content, TextFormats format = TextFormats.None, TextAlignment alignment = TextAlignment.Left)
        {
            Content = content ?? throw new ArgumentNullException(nameof(content));
            Format = format;
            Alignment = alignment;
        }

        public override TokenType Type => TokenType.Text;

        protected override string Identifier => "text";

        public string Content { get; set; }

        public TextFormats Format { get; set; }

        public TextAlignment Alignment { get; set; }

        /// <summary>Format and alignment are left out at their defaults, as the parser fills them back in.</summary>
        protected override Dictionary<string, string> GetParameters()
        {
            var parameters = new Dictionary<string, string> { ["content"] = Content };
            if (Format != TextFormats.None)
                parameters["format"] = ((int)Format).ToString();
            if (Alignment != TextAlignment.Left)
                parameters["alignment"] = Alignment.ToString().ToLower();
            return parameters;
        }
    }
}
