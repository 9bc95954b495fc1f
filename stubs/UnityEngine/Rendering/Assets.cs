// Stand-ins for the engine's plain asset types: Sprite, TextAsset, AudioClip.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
