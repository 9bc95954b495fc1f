// Stand-in for the engine's UI drawing parts: Canvas, CanvasGroup, CanvasRenderer (UnityEngine) and the
// UnityEngine.UI graphics Graphic, MaskableGraphic, Image, RawImage, Text, plus the layout groups' settings.
// Nothing is rendered; these hold the state the scripts set and read.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Selectables below the group follow its interactable state (their colour tint updates at once).
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (gameObject != null)
                    foreach (var s in gameObject.GetComponentsInChildren<UI.Selectable>(true)) s.UpdateState();
            }
        }
    }

    // Holds the tint (set by a Selectable's colour transition) that multiplies a graphic's own colour.
    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public Color GetColor() => m_Color;
        public void SetColor(Color color) => m_Color = color;
        public float GetAlpha() => m_Color.a;
        public void SetAlpha(float alpha) => m_Color.a = alpha;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        CanvasRenderer m_CanvasRenderer;

        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get; set; } = true;
        // Without an assigned material the graphic uses the shared default UI material.
        public Material material
        {
            get => m_Material != null ? m_Material : s_DefaultMaterial ??= new Material(Shader.Find("UI/Default"));
            set => m_Material = value;
        }
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        int m_PaddingOf;

        // RectOffset is a plain shared reference, so a copied group (new instance id) takes its own copy first.
        public RectOffset padding
        {
            get
            {
                if (m_PaddingOf != GetInstanceID())
                {
                    m_Padding = new RectOffset(m_Padding.left, m_Padding.right, m_Padding.top, m_Padding.bottom);
                    m_PaddingOf = GetInstanceID();
                }
                return m_Padding;
            }
            set { m_Padding = value; m_PaddingOf = GetInstanceID(); }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
