/*
 * Kinds of printable token; Text is the default zero value.
 */
namespace Wrap.Devices.Portos.Models
{
    public enum TokenType
    {
        Text,
        Barcode,
        Logo,
        Qr,
        PageBreak
    }
}
