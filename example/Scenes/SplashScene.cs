// The SPLASH scene: the objects its scripts look up by name or are wired to.
using UnityEngine;

namespace Example
{
	public static class SplashScene
	{
		public const string Name = "SPLASH";

		public static void Build()
		{
		}
	}
}
