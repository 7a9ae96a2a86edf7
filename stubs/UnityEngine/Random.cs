// Stand-in for UnityEngine.Random: a seeded generator with Unity's ranges (int max exclusive, float max inclusive).
namespace UnityEngine
{
	public static class Random
	{
		static int mSeed = System.Environment.TickCount;
		static System.Random gen = new System.Random(mSeed);

		public static int seed
		{
			get { return mSeed; }
			set { InitState(value); }
		}

		public static void InitState(int s)
		{
			mSeed = s;
			gen = new System.Random(s);
		}

		public static float value { get { return (float)(gen.Next(0, 16777217) / 16777216.0); } }

		public static int Range(int min, int max) { return min >= max ? min : gen.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do v = insideUnitSphere; while (v.sqrMagnitude < 1E-06f);
				return v.normalized;
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
