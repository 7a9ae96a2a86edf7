// Stand-in for Prime31's JsonObject and JsonArray: the decoded Graph objects and lists (a Hashtable and an ArrayList, as callers cast them).
using System.Collections;

namespace Prime31
{
	public class JsonObject : Hashtable
	{
	}

	public class JsonArray : ArrayList
	{
	}
}
