// Stand-in for UnityEngine.LayerMask: a 32-bit layer set plus the project's layer-name table.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        int mask;
        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string name)
        {
            if (!string.IsNullOrEmpty(name))
                for (int i = 0; i < 32; i++) if (names[i] == name) return i;
            return -1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] : "";

        // Host-side: names a layer as the project's tag manager would.
        public static void SetLayerName(int layer, string name) => names[layer] = name ?? "";
    }
}
