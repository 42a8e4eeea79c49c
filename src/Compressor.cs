using System;
using System.IO;
using System.Text;

/// <summary>
/// Turns text into BZip2-compressed base64 and back, so that it fits on one line of a level or theme file
/// </summary>
public static class Compressor
{
    public static string CompressStringBZip(string Text)
    {
        MemoryStream output = new MemoryStream();
        // Encoding as UTF-8 then base64 gives ASCII text with no line breaks.
        BZip2.Compress(new MemoryStream(Encoding.UTF8.GetBytes(Text)), output, 9);
        return Convert.ToBase64String(output.ToArray());
    }

    public static string DecompressStringBZip(string Compressed)
    {
        MemoryStream output = new MemoryStream();
        // Input that is not valid base64 throws FormatException before any decompression.
        BZip2.Decompress(new MemoryStream(Convert.FromBase64String(Compressed)), output);
        return Encoding.UTF8.GetString(output.ToArray());
    }
}
