// Stand-in for the engine's UnityEngine.EventSystems: the drag callbacks a UI element can implement.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// What the event system reports about a pointer event; nothing of it is read.
    /// </summary>
    public class PointerEventData
    {
    }

    /// <summary>
    /// Called on every pointer move while the element is dragged.
    /// </summary>
    public interface IDragHandler
    {
        void OnDrag(PointerEventData _eventData);
    }

    /// <summary>
    /// Called when a drag on the element ends.
    /// </summary>
    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData _eventData);
    }
}
