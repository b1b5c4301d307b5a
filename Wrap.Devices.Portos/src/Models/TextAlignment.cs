/*
 * Text alignment choices; Left is the default zero value.
 */
namespace Wrap.Devices.Portos.Models
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
