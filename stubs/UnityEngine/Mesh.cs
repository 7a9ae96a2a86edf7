// Stand-in for UnityEngine.Mesh, MeshFilter and CombineInstance: vertex data kept as arrays; CombineMeshes merges them for real.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Mesh arrays are plain fields here, so reading one gives the mesh's own array and editing it
	/// changes the mesh; Unity hands out copies. CombineMeshes ignores subMeshIndex. It drops
	/// normals, uv or colours unless every combined mesh has them for each vertex.
	/// </summary>
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public int vertexCount { get { return vertices.Length; } }

		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> v = new List<Vector3>(), nm = new List<Vector3>();
			List<Vector2> u = new List<Vector2>();
			List<Color> c = new List<Color>();
			List<int> t = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int start = v.Count;
				foreach (Vector3 p in ci.mesh.vertices) v.Add(ci.transform.MultiplyPoint3x4(p));
				if (ci.mesh.normals.Length == ci.mesh.vertices.Length) foreach (Vector3 p in ci.mesh.normals) nm.Add(ci.transform.MultiplyVector(p).normalized);
				if (ci.mesh.uv.Length == ci.mesh.vertices.Length) u.AddRange(ci.mesh.uv);
				if (ci.mesh.colors.Length == ci.mesh.vertices.Length) c.AddRange(ci.mesh.colors);
				foreach (int i in ci.mesh.triangles) t.Add(start + i);
			}
			vertices = v.ToArray();
			normals = nm.Count == v.Count ? nm.ToArray() : new Vector3[0];
			uv = u.Count == v.Count ? u.ToArray() : new Vector2[0];
			colors = c.Count == v.Count ? c.ToArray() : new Color[0];
			triangles = t.ToArray();
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name;
			m.vertices = (Vector3[])vertices.Clone();
			m.normals = (Vector3[])normals.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.colors = (Color[])colors.Clone();
			m.triangles = (int[])triangles.Clone();
			return m;
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		Mesh mMesh;
		bool instanced;

		public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; instanced = false; } }

		// Like Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (!instanced)
				{
					mMesh = mMesh != null ? mMesh.Copy() : new Mesh();
					instanced = true;
				}
				return mMesh;
			}
			set { mMesh = value; instanced = true; }
		}
	}
}
