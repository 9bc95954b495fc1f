// The WIKI scene: the test screen of the encyclopedia look-up ("example") and the framework's manager
// object it loads the save from. The look-ups go to the local stand-in of the encyclopedia's server.
using Stubs;
using UnityEngine;

namespace Example
{
	public static class WikiScene
	{
		public const string Name = "WIKI";

		public static void Build()
		{
			WWW.Proxy = WikiServer.Start();
			Example.Build.LanleLiaManager();
			Example.Build.Obj("example", null, typeof(global::example));
		}
	}
}
