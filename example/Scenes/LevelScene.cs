// The LEVEL scene: the objects its scripts look up by name or are wired to.
using UnityEngine;

namespace Example
{
	public static class LevelScene
	{
		public const string Name = "LEVEL";

		public static void Build()
		{
		}
	}
}
