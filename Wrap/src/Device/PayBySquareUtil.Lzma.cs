using SevenZip;

namespace Wrap.Device
{
    partial class PayBySquareUtil
    {
        /// <summary>
        /// Komprimuje dáta LZMA s hlavičkou: 2 bajty dĺžky nekomprimovaných dát (little-endian), potom surové LZMA dáta
        /// bez hlavičky vlastností a bez koncovej značky (lc=3, lp=0, pb=2, slovník 131072) – protiklad LzmaDecompressWithHeader.
        /// </summary>
        public static byte[] LzmaCompressWithHeader(byte[] input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));
            if (input.Length > ushort.MaxValue)
                throw new ArgumentException("Vstupné dáta sú príliš dlhé pre 2-bajtovú hlavičku.", nameof(input));

            var encoder = new SevenZip.Compression.LZMA.Encoder();
            encoder.SetCoderProperties(
                new[] { CoderPropID.DictionarySize, CoderPropID.LitContextBits, CoderPropID.LitPosBits, CoderPropID.PosStateBits, CoderPropID.EndMarker },
                new object[] { 1 << 17, 3, 0, 2, false });

            using var outputStream = new MemoryStream();
            outputStream.WriteByte((byte)(input.Length & 0xFF));
            outputStream.WriteByte((byte)(input.Length >> 8));
            using (var inputStream = new MemoryStream(input))
                encoder.Code(inputStream, outputStream, input.Length, -1, null);
            return outputStream.ToArray();
        }
    }
}
