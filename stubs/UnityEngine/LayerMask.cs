// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask and Unity's built-in layer names.
namespace UnityEngine
{
	/// <summary>
	/// Knows only Unity's six built-in layer names, so NameToLayer gives -1 for a user-defined
	/// layer that Unity would resolve.
	/// </summary>
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public int value;

		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { LayerMask m; m.value = v; return m; }

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) m |= 1 << l;
			}
			return m;
		}
	}
}
