/*
 * A small named-section profiler. StartProfile and EndProfile bracket a section by name; each
 * bracket adds its elapsed time and one call to that name's totals. PrintResults logs every
 * section's call count, total and average time in milliseconds.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

public static class Profile
{
	private class Section
	{
		public Stopwatch watch = new Stopwatch();
		public int calls;
	}

	private static Dictionary<string, Section> sections = new Dictionary<string, Section>();

	public static void StartProfile(string name)
	{
		Section section;
		if (!sections.TryGetValue(name, out section))
		{
			section = new Section();
			sections[name] = section;
		}
		section.watch.Start();
	}

	public static void EndProfile(string name)
	{
		Section section;
		if (!sections.TryGetValue(name, out section) || !section.watch.IsRunning)
		{
			UnityEngine.Debug.LogWarning("Profile: EndProfile without StartProfile for " + name);
			return;
		}
		section.watch.Stop();
		section.calls++;
	}

	public static void PrintResults()
	{
		StringBuilder sb = new StringBuilder("Profile results:");
		foreach (KeyValuePair<string, Section> pair in sections)
		{
			double total = pair.Value.watch.Elapsed.TotalMilliseconds;
			int calls = pair.Value.calls;
			sb.Append("\n").Append(pair.Key).Append(": ").Append(calls).Append(" calls, ")
				.Append(total.ToString("0.###")).Append(" ms total, ")
				.Append((calls > 0 ? total / calls : 0).ToString("0.###")).Append(" ms average");
		}
		UnityEngine.Debug.Log(sb.ToString());
	}
}
