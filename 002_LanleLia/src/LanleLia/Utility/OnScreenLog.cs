using System.Collections.Generic;

using UnityEngine;

namespace LanleLia.Utility
{
	// The framework's on-screen log: keeps the most recent lines for a debug overlay and writes
	// every line to the engine log.
	public static class OnScreenLog
	{
		public const int MaxLines = 20;
		
		private static List<string> lines = new List<string>();
		
		public static IReadOnlyList<string> Lines
		{
			get { return lines; }
		}
		
		public static void Add(string message)
		{
			lines.Add(message);
			if (lines.Count > MaxLines)
				lines.RemoveAt(0);
			Debug.Log(message);
		}
	}
}
