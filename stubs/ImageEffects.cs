// Stand-ins for the camera post-effect scripts the game uses (the engine's standard image effects Grayscale
// and FastBloom, Colorful's Kuwahara, the VHS effect postVHSPro, the community MirrorReflection water script).
// Plain components with the members the scripts touch; they render nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour { }

    public class FastBloom : MonoBehaviour { }
}

namespace Colorful
{
    public class Kuwahara : MonoBehaviour { }
}

public class postVHSPro : MonoBehaviour
{
    public bool fisheyeOn;
}

public class MirrorReflection : MonoBehaviour
{
    // Layers seen in the reflection: all by default.
    public LayerMask m_ReflectLayers = -1;
}
