// Stand-in for UnityEngine.UI (the Unity 5.0/5.1 uGUI API the game calls): graphics and controls keep their values,
// Toggle and Slider fire onValueChanged when their value changes, the events run their listeners when invoked, and
// layout controllers run once a frame on the RectTransforms marked for rebuild. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutSelfController : ILayoutController { }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
        public virtual void SetNativeSize() { }
        /// <summary>Fills the vertex list of the graphic's mesh; no mesh is built here, so nothing calls it.</summary>
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }

    public class Image : Graphic, ILayoutElement
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public override void SetNativeSize() { if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size; }
        public float minWidth { get { return 0f; } }
        public float preferredWidth { get { return m_Sprite != null ? m_Sprite.rect.width : 0f; } }
        public float minHeight { get { return 0f; } }
        public float preferredHeight { get { return m_Sprite != null ? m_Sprite.rect.height : 0f; } }
        public int layoutPriority { get { return 0; } }
    }

    public class Text : Graphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public float minWidth { get { return 0f; } }
        /// <summary>No font is rasterised: a glyph is taken as half the font size wide and a line as the font size high.</summary>
        public float preferredWidth { get { float w = 0f; foreach (string l in m_Text.Split('\n')) w = Mathf.Max(w, l.Length * m_FontSize * 0.5f); return w; } }
        public float minHeight { get { return 0f; } }
        public float preferredHeight { get { return m_Text.Split('\n').Length * m_FontSize; } }
        public int layoutPriority { get { return 0; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>Clamped to [min, max] (and rounded with wholeNumbers); a change fires onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
                if (m_WholeNumbers) v = Mathf.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>Cut to characterLimit when that is above 0.</summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) m_Text = m_Text.Substring(0, m_CharacterLimit); } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; text = m_Text; } }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] float m_MinWidth = -1f, m_MinHeight = -1f, m_PreferredWidth = -1f, m_PreferredHeight = -1f;
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; SetDirty(); } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; SetDirty(); } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; SetDirty(); } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; SetDirty(); } }
        public int layoutPriority { get { return 1; } }
        void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform); }
    }

    /// <summary>Keeps its place in the hierarchy; children are not placed (no layout pass arranges them).</summary>
    public class GridLayoutGroup : UIBehaviour { }

    /// <summary>Sizes its RectTransform to the min or preferred size of its own layout elements.</summary>
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize }
        [SerializeField] FitMode m_HorizontalFit, m_VerticalFit;
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; SetDirty(); } }
        protected override void OnEnable() { SetDirty(); }
        void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform); }
        void Fit(int axis, FitMode mode)
        {
            RectTransform rt = transform as RectTransform;
            if (mode == FitMode.Unconstrained || rt == null) return;
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis));
        }
        public void SetLayoutHorizontal() { Fit(0, m_HorizontalFit); }
        public void SetLayoutVertical() { Fit(1, m_VerticalFit); }
    }

    public abstract class BaseVertexEffect : UIBehaviour
    {
        public abstract void ModifyVertices(List<UIVertex> verts);
    }

    public class Shadow : BaseVertexEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] bool m_UseGraphicAlpha = true;
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        /// <summary>Appends a copy of verts[start..end) and turns the originals into the shadow: moved by (x, y), in
        /// color (its alpha scaled by the vertex's with useGraphicAlpha), so the shadow draws first.</summary>
        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex v = verts[i];
                verts.Add(v);
                Color32 c = color;
                if (m_UseGraphicAlpha) c.a = (byte)(c.a * v.color.a / 255);
                v.position += new Vector3(x, y, 0f);
                v.color = c;
                verts[i] = v;
            }
        }
        public override void ModifyVertices(List<UIVertex> verts) { if (IsActive()) ApplyShadow(verts, m_EffectColor, 0, verts.Count, m_EffectDistance.x, m_EffectDistance.y); }
    }

    public class Outline : Shadow
    {
        /// <summary>Four shadows, at (±x, ±y) of effectDistance, each copying the vertices the previous one made.</summary>
        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive()) return;
            int start = 0, end = verts.Count;
            for (int k = 0; k < 4; k++)
            {
                ApplyShadow(verts, effectColor, start, end, k < 2 ? effectDistance.x : -effectDistance.x, k % 2 == 0 ? effectDistance.y : -effectDistance.y);
                start = end; end = verts.Count;
            }
        }
    }

    /// <summary>A marked RectTransform has its enabled layout controllers run (horizontal, then vertical) in the next
    /// frame, after the Updates.</summary>
    public static class LayoutRebuilder
    {
        static readonly List<RectTransform> marked = new List<RectTransform>();
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || marked.Contains(rect)) return;
            marked.Add(rect);
            // Re-registered each time, so that the hook is there (once) after PlayerLoop.Reset too.
            PlayerLoop.RemoveFrameHook(Rebuild);
            PlayerLoop.AddFrameHook(Rebuild);
        }
        static void Rebuild()
        {
            RectTransform[] rects = marked.ToArray();
            marked.Clear();
            foreach (RectTransform r in rects)
            {
                if (r == null) continue;
                List<ILayoutController> cs = new List<ILayoutController>(r.GetComponents<ILayoutController>());
                cs.RemoveAll(c => c is Behaviour && !((Behaviour)c).isActiveAndEnabled);
                foreach (ILayoutController c in cs) c.SetLayoutHorizontal();
                foreach (ILayoutController c in cs) c.SetLayoutVertical();
            }
        }
    }

    /// <summary>Reads the layout sizes of a RectTransform's enabled layout elements: among those that set a value
    /// (not negative), the highest priority's largest wins; none gives 0. Preferred is never below min.</summary>
    public static class LayoutUtility
    {
        static float Get(RectTransform rect, Func<ILayoutElement, float> prop)
        {
            float best = 0f; int prio = int.MinValue;
            if (rect == null) return best;
            foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
            {
                float v = prop(e);
                if (v < 0f || (e is Behaviour && !((Behaviour)e).isActiveAndEnabled)) continue;
                if (e.layoutPriority > prio) { prio = e.layoutPriority; best = v; }
                else if (e.layoutPriority == prio && v > best) best = v;
            }
            return best;
        }
        public static float GetMinSize(RectTransform rect, int axis) { return axis == 0 ? Get(rect, e => e.minWidth) : Get(rect, e => e.minHeight); }
        public static float GetPreferredSize(RectTransform rect, int axis) { return Mathf.Max(GetMinSize(rect, axis), axis == 0 ? Get(rect, e => e.preferredWidth) : Get(rect, e => e.preferredHeight)); }
    }
}

namespace UnityEngine
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    [Flags]
    public enum DrivenTransformProperties { AnchorMaxX = 64, AnchorMaxY = 128, SizeDeltaX = 256, SizeDeltaY = 512 }

    /// <summary>In Unity it stops the editor from changing driven properties; here there is no editor.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }
}
