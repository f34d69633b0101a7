// Stand-in for the LZMA SDK's LzmaAlone, which no package registry serves. The coding itself is
// handed on to the package SharpCompress; this file only reads and writes the .lzma layout:
// the 5 property bytes, the uncompressed size as 8 bytes little-endian, then the LZMA data.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public static class LzmaAlone
    {
        /// <summary>
        /// Compresses the rest of inStream into outStream in the .lzma layout; neither stream is
        /// closed.
        /// </summary>
        public static void Encode(Stream inStream, Stream outStream)
        {
            using (LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(), false, outStream))
            {
                // The stream writes nothing before the data, so the header goes out first.
                BinaryWriter writer = new BinaryWriter(outStream);
                writer.Write(lzma.Properties);
                writer.Write(inStream.Length - inStream.Position);
                writer.Flush();
                inStream.CopyTo(lzma);
            }
        }

        /// <summary>
        /// Reads the .lzma layout from inStream and writes the uncompressed bytes to outStream;
        /// neither stream is closed.
        /// </summary>
        public static void Decode(Stream inStream, Stream outStream)
        {
            BinaryReader reader = new BinaryReader(inStream);
            byte[] properties = reader.ReadBytes(5);
            long outSize = reader.ReadInt64();
            SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();
            decoder.SetDecoderProperties(properties);
            decoder.Code(inStream, outStream, inStream.Length - inStream.Position, outSize, null);
        }
    }
}
