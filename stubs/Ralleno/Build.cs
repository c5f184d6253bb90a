// Stand-in for the Ralleno framework's Ralleno.Build (Utilities, Version, SKUInfo) and Ralleno.ValueGraph; the library is not available here.
using System;
using UnityEngine;

namespace Ralleno.Build
{
	public static class Utilities
	{
#if DEBUG
		public static bool isCheatBuild => true;
		public static bool isDebugBuild => true;
#else
		public static bool isCheatBuild => false;
		public static bool isDebugBuild => false;
#endif
	}

	public static class Version
	{
		public static string Revision => typeof(Version).Assembly.GetName().Version.ToString();
	}

	public class SKUInfo : ScriptableObject
	{
	}
}

namespace Ralleno
{
	public static class ValueGraph
	{
		// graph holds evenly spaced samples over t = 0..1; values in between are interpolated.
		public static float floatFromGraph(float t, float[] graph)
		{
			if (graph.Length == 1) return graph[0];
			float f = Math.Clamp(t, 0f, 1f) * (graph.Length - 1);
			int i = Math.Min((int)f, graph.Length - 2);
			return graph[i] + (graph[i + 1] - graph[i]) * (f - i);
		}
	}
}
