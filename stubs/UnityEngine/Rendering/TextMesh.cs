// Stand-in for UnityEngine.TextMesh (3D text) and the TextAnchor enum.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
