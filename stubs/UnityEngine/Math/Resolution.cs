// Stand-in for UnityEngine.Resolution: a screen mode.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
}
