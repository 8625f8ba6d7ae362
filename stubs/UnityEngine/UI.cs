// Stand-in for UnityEngine.UI: Graphic, Text, Image, Button, ScrollRect, Canvas, Outline. They keep what the
// scripts set; a Button runs onClick when tapped only while interactable and active. Not Unity's code.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
        public int sortingOrder;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        /// <summary>Width as the text would lay out: a plain estimate of one em per character.</summary>
        public float preferredWidth { get { return (text ?? "").Split('\n').Max(l => l.Length) * fontSize; } }
        /// <summary>
        /// A plain estimate as well: 1.2 times fontSize per line, so two lines at size 14 give
        /// 33.6; Unity measures the font.
        /// </summary>
        public float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize * 1.2f; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so a click with any pointer button runs onClick here; Unity's
            // Button answers only the left button.
            if (!interactable || !isActiveAndEnabled) return;
            onClick.Invoke();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public float horizontalNormalizedPosition;
        public Vector2 velocity;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = Color.black;
    }

    public class Outline : Shadow { }
}
