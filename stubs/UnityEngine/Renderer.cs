// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: they keep their materials and enabled flag and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;

		public bool enabled = true;

		public bool isVisible { get { return enabled; } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { shared = new Material[] { value }; instanced = false; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; }
		}

		// Like Unity, reading material(s) gives this renderer its own copies of the shared materials.
		public Material material
		{
			get
			{
				if (shared.Length == 0) shared = new Material[] { new Material((Shader)null) };
				Instance();
				return shared[0];
			}
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])shared.Clone(); }
			set { sharedMaterials = value; instanced = true; }
		}

		void Instance()
		{
			if (instanced) return;
			for (int i = 0; i < shared.Length; i++)
			{
				if (shared[i] == null) continue;
				Material m = new Material(shared[i]);
				m.name = shared[i].name + " (Instance)";
				shared[i] = m;
			}
			instanced = true;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}
}
