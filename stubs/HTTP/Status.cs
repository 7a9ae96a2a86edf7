// Stand-in for the HTTP library's status codes (the ones the callers name).
namespace HTTP
{
	public static class Status
	{
		public enum Code
		{
			Unauthorized = 401,
			Forbidden = 403
		}
	}
}
