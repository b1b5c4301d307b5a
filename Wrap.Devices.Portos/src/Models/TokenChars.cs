/*
 * Control and line-break characters kept as shared constants; because they are const, their values
 * are compiled into each caller.
 */
namespace Wrap.Devices.Portos.Models
{
    public static class TokenChars
    {
        public const char SUB = (char)0x1A;
        public const char RS = (char)0x1E;
        public const char US = (char)0x1F;
        public const char LF = '\n';
        public const char CR = '\r';
    }
}
