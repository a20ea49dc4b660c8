// Stand-in for the lzma plug-in: hands on to SharpCompress's LZMA decoder. The input is an LZMA stream
// (5 property bytes, 8-byte size, data), followed with useFooter by the output's length in 4 bytes,
// little-endian. Returns 0 on success.
using System;
using System.Buffers.Binary;
using System.IO;
using SharpCompress.Compressors.LZMA;

public static class lzma
{
    public static int decompressBuffer(byte[] inBuffer, ref byte[] outbuffer, bool useFooter = true)
    {
        try
        {
            int end = useFooter ? inBuffer.Length - 4 : inBuffer.Length;
            long size = useFooter ? BinaryPrimitives.ReadInt32LittleEndian(inBuffer.AsSpan(end)) : BinaryPrimitives.ReadInt64LittleEndian(inBuffer.AsSpan(5));
            Decoder decoder = new Decoder();
            decoder.SetDecoderProperties(inBuffer.AsSpan(0, 5).ToArray());
            MemoryStream output = new MemoryStream();
            decoder.Code(new MemoryStream(inBuffer, 13, end - 13), output, end - 13, size, null);
            outbuffer = output.ToArray();
            return outbuffer.Length == size ? 0 : 1;
        }
        catch (Exception)
        {
            return 1;
        }
    }
}
