// Plain stand-in for Unity's UI components, layout and events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction pCall) { mListeners.Add(pCall); }
        public void Invoke() { foreach (UnityAction lCall in mListeners.ToList()) lCall(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> pCall) { mListeners.Add(pCall); }
        public void Invoke(T0 pArg) { foreach (UnityAction<T0> lCall in mListeners.ToList()) lCall(pArg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;

        public TextGenerationSettings GetGenerationSettings(Vector2 pExtents)
        {
            return new TextGenerationSettings { fontSize = fontSize, generationExtents = pExtents };
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; private set; } = new UnityEvent();
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string pText) { text = pText; }
        }

        private int mValue;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; private set; } = new UnityEvent<int>();

        public int value
        {
            get { return mValue; }
            set
            {
                int lValue = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (lValue != mValue)
                {
                    mValue = lValue;
                    onValueChanged.Invoke(mValue);
                }
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    // Lays its active children out in a column, one under the other.
    public class LayoutGroup : Behaviour
    {
        public float spacing;

        private IEnumerable<RectTransform> Children
        {
            get { return transform.Cast<RectTransform>().Where(c => c.gameObject.activeSelf); }
        }

        public void SetLayoutHorizontal()
        {
            foreach (RectTransform lChild in Children)
            {
                lChild.anchoredPosition = new Vector2(0, lChild.anchoredPosition.y);
            }
        }

        public void SetLayoutVertical()
        {
            float lY = 0;
            foreach (RectTransform lChild in Children)
            {
                // Children are placed from the top with spacing only. Unity's vertical layout
                // group also applies padding and child alignment, and can set child sizes.
                lChild.anchoredPosition = new Vector2(lChild.anchoredPosition.x, -lY);
                lY += lChild.rect.height + spacing;
            }
        }
    }

    // Fits the height of its object to the height of its active children.
    public class ContentSizeFitter : Behaviour { }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform pRect)
        {
            LayoutGroup lGroup = pRect.GetComponent<LayoutGroup>();
            lGroup?.SetLayoutHorizontal();
            lGroup?.SetLayoutVertical();
            // The height is the children's heights plus spacing, without padding. Unity's
            // ContentSizeFitter sizes to the preferred size, which also counts the group's
            // padding.
            if (pRect.GetComponent<ContentSizeFitter>() != null)
            {
                List<RectTransform> lChildren = pRect.Cast<RectTransform>().Where(c => c.gameObject.activeSelf).ToList();
                float lHeight = lChildren.Sum(c => c.rect.height) + (lGroup?.spacing ?? 0) * Math.Max(0, lChildren.Count - 1);
                pRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lHeight);
            }
        }

        public static void MarkLayoutForRebuild(RectTransform pRect)
        {
            // This rebuilds at once, while Unity only queues the rectangle for the next layout
            // pass.
            ForceRebuildLayoutImmediate(pRect);
        }
    }
}
