// Stand-in for the LZMA SDK (SevenZip.Compression.LZMA), which no registry serves: the Encoder and
// Decoder members that PayBySquareUtil calls, handing on to SharpCompress's LzmaStream.
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }

    public enum CoderPropID
    {
        DictionarySize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        NumFastBytes,
        EndMarker,
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        private int dictionarySize = 1 << 22;
        private int numFastBytes = 32;
        private bool endMarker;

        /// <summary>SharpCompress encodes with lc=3, lp=0, pb=2; other values are not supported.</summary>
        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (var i = 0; i < propIDs.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize: dictionarySize = (int)properties[i]; break;
                    case CoderPropID.NumFastBytes: numFastBytes = (int)properties[i]; break;
                    case CoderPropID.EndMarker: endMarker = (bool)properties[i]; break;
                    case CoderPropID.LitContextBits when (int)properties[i] == 3:
                    case CoderPropID.LitPosBits when (int)properties[i] == 0:
                    case CoderPropID.PosStateBits when (int)properties[i] == 2:
                        break;
                    default: throw new NotSupportedException($"{propIDs[i]} = {properties[i]}");
                }
            }
        }

        /// <summary>Writes raw LZMA data, without the properties header, for the input read to its end.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress? progress)
        {
            using var lzma = new LzmaStream(new LzmaEncoderProperties(endMarker, dictionarySize, numFastBytes), false, outStream);
            inStream.CopyTo(lzma);
        }
    }

    public class Decoder
    {
        private byte[] properties = Array.Empty<byte>();

        public void SetDecoderProperties(byte[] properties) => this.properties = properties;

        /// <summary>Decodes raw LZMA data of known compressed and uncompressed sizes.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress? progress)
        {
            using var lzma = new LzmaStream(properties, inStream, inSize, outSize);
            lzma.CopyTo(outStream);
        }
    }
}
