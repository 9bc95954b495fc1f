// Stand-in for UnityEngine.Light and LightShadows: light settings only.
namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }
}
