// Stand-in for UnityEngine.Material and Shader: keeps a material's shader, colours, floats, textures and texture offsets and scales by property name.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Shader.Find makes a new Shader for any name. It never gives null for an unknown shader as
	/// Unity does, and two finds of one name are different objects. Material properties are just
	/// values kept by name, with no shader defaults behind them.
	/// </summary>
	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public void SetColor(string p, Color c) { colors[p] = c; }
		public Color GetColor(string p) { Color c; return colors.TryGetValue(p, out c) ? c : Color.white; }
		public void SetFloat(string p, float f) { floats[p] = f; }
		public float GetFloat(string p) { float f; return floats.TryGetValue(p, out f) ? f : 0f; }
		public void SetTexture(string p, Texture t) { textures[p] = t; }
		public Texture GetTexture(string p) { Texture t; return textures.TryGetValue(p, out t) ? t : null; }
		public void SetTextureOffset(string p, Vector2 o) { offsets[p] = o; }
		public Vector2 GetTextureOffset(string p) { Vector2 o; return offsets.TryGetValue(p, out o) ? o : Vector2.zero; }
		public void SetTextureScale(string p, Vector2 s) { scales[p] = s; }
	}
}
