/*
 * Static helpers that move data through SharpZipLib's bzip2 streams one byte at a time. Decompress
 * reads decoded bytes from a BZip2InputStream over the input and writes them out. Compress writes
 * the input bytes into a BZip2OutputStream over the output.
 */
using System;
using ICSharpCode.SharpZipLib.BZip2;
using System.IO;

public sealed class BZip2
{
	/// <summary>
	/// The private constructor means the class is only used through its static methods.
	/// </summary>
	private BZip2()
    {
	}

	public static void Decompress(Stream inStream, Stream outStream)
    {
		if (inStream == null) {
			throw new ArgumentNullException("inStream");
		}
		
		if (outStream == null) {
			throw new ArgumentNullException("outStream");
		}
		
		// The caller's output stream is disposed once decompression ends, so it cannot be reused
		// afterwards.
		using (outStream) {
			using (BZip2InputStream bzipInput = new BZip2InputStream(inStream)) {
				int curByte = bzipInput.ReadByte();
				while (curByte != -1) {
					outStream.WriteByte((byte)curByte);
					curByte = bzipInput.ReadByte();
				}
			}
		}
	}

	public static void Compress(Stream inStream,
    Stream outStream, int blockSize)
    {
		if (inStream == null) {
			throw new ArgumentNullException( "inStream");
		}
		
		if (outStream == null) {
			throw new ArgumentNullException( "outStream");
		}
		
		// Here the input stream is disposed. Disposing the BZip2OutputStream at the end of its
		// block writes out the last compressed data.
		using (inStream) {
			using (BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, blockSize)) {
				for(int curByte = inStream.ReadByte(); curByte != -1; curByte = inStream.ReadByte())
					bzipOutput.WriteByte((byte)curByte);
			}
		}
	}
}
