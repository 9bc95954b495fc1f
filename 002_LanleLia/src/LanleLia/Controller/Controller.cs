/*
 * Holds a controller's ID, gamepad ID and connection flag, and formats them into one debug string.
 */
namespace LanleLia.Controller
{
	public class Controller
	{
		public uint controllerID;
		public ulong gamepadID;
		public bool connected = false;
		
		public override string ToString ()
		{
			return "contrID " + controllerID + " -  gamID " + gamepadID + " -  isCon " + connected.ToString();
		}
	}
}
