// The scene builders the host registers: each builds what a scene of the game holds.
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		public static void RegisterAll()
		{
		}
	}
}
