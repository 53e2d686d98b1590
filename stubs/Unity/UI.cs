// Plain stand-in for Unity's UI (UIBehaviour, Graphic, Image, Text, Button): state only, no rendering.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    // The loop calls these by name, so overrides in game classes run as in Unity.
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        static Graphic() { EngineLoop.Resetting += () => s_DefaultMaterial = null; }

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        // One blank material shared by every graphic that has none of its own.
        public Material defaultMaterial { get { return s_DefaultMaterial ?? (s_DefaultMaterial = new Material { name = "Default UI Material" }); } }
        public Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] float m_FillAmount = 1f;
        [NonSerialized] Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        // Reads back the sprite shown: the override if set, else sprite.
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); } }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Button : UIBehaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        // The target graphic if it is an Image, else the Image on this object.
        public Image image
        {
            get => m_TargetGraphic is Image i && i != null ? i : GetComponent<Image>();
            set { m_TargetGraphic = value; }
        }
    }
}
