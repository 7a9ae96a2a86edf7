// Stand-in for the HTTP library's HTTP.Zlib.GZipStream: hands on to System.IO.Compression.GZipStream.
using System.IO;

namespace HTTP.Zlib
{
	public enum CompressionMode
	{
		Compress,
		Decompress
	}

	public class GZipStream : System.IO.Compression.GZipStream
	{
		public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
			: base(stream, mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress, leaveOpen)
		{
		}
	}
}
