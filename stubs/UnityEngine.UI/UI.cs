// Stand-in for Unity UI (UnityEngine.UI) and its event system (UnityEngine.EventSystems): graphics keep their
// colour, sprite, fill and text; nothing is drawn or laid out. Text's preferred size comes from its text.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform;
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public int fillOrigin;
        public bool preserveAspect;
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.textureRect.width, sprite.textureRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 30;
        /// <summary>
        /// Width is estimated as characters × fontSize × 0.6, so "abc" at size 30 gives 54, unlike
        /// Unity, which measures the font's glyphs.
        /// </summary>
        public float preferredWidth => (text ?? "").Length * fontSize * 0.6f;
        public float preferredHeight => text == null || text.Length == 0 ? 0 : (text.Split('\n').Length) * fontSize * 1.2f;
    }

    // the value stays between minValue and maxValue, as Unity's slider keeps it
    public class Slider : MonoBehaviour
    {
        public float minValue, maxValue = 1;
        [SerializeField] float m_Value;
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }
    public class HorizontalLayoutGroup : Behaviour { }
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, so nothing is laid out; Unity rebuilds the layout at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
