// Stand-in for the HTTP library's Response: status code, headers and body of a finished request.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;
		public Headers headers = new Headers();
		public byte[] Bytes;

		public string Text
		{
			get { return Bytes == null ? null : Encoding.UTF8.GetString(Bytes); }
		}
	}
}
