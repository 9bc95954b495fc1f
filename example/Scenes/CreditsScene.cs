// The CREDITS scene: the objects its scripts look up by name or are wired to.
using UnityEngine;

namespace Example
{
	public static class CreditsScene
	{
		public const string Name = "CREDITS";

		public static void Build()
		{
		}
	}
}
