/*
 * Combinable text styles; each power-of-two value is one bit, so Bold | DoubleHeight is 1 + 8 = 9.
 */
using System;


namespace Wrap.Devices.Portos.Models
{
    [Flags]
    public enum TextFormats
    {
        None = 0,
        Bold = 1,
        Underlined = 2,
        DoubleWidth = 4,
        DoubleHeight = 8,       
        Inverted=16
    }
}
