// Stand-in for the Aarki SDK's AAJSON (encodes option tables as JSON) and AarkiAndroidManager (receiver of the plugin's messages; the device stand-in's plugin sends none, as there is no fill).
using System.Text.Json;
using UnityEngine;

namespace Aarki
{
	public static class AAJSON
	{
		public static string JsonEncode(object json)
		{
			return JsonSerializer.Serialize(json);
		}
	}

	public class AarkiAndroidManager : MonoBehaviour
	{
	}
}
