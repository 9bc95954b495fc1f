// The WIKI scene: the objects its scripts look up by name or are wired to.
using UnityEngine;

namespace Example
{
	public static class WikiScene
	{
		public const string Name = "WIKI";

		public static void Build()
		{
		}
	}
}
