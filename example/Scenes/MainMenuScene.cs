// The MAINMENU scene: the objects its scripts look up by name or are wired to.
using UnityEngine;

namespace Example
{
	public static class MainMenuScene
	{
		public const string Name = "MAINMENU";

		public static void Build()
		{
		}
	}
}
