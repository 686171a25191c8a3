// Stand-in for UnityEngine.EventSystems: UIBehaviour (the UI components' base), EventSystem, the pointer event data
// and the handler interfaces. No input module runs, so no pointer event is raised by the stand-in.

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The first enabled EventSystem, as in Unity.</summary>
        public static EventSystem current { get; set; }
        [SerializeField] int m_DragThreshold = 5;
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (current == (object)this) current = null; }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
