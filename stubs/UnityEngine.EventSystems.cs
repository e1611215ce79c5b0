// Stand-in for Unity's event system, not Unity itself: the drag messages a scroll list takes.
namespace UnityEngine.EventSystems;

public class PointerEventData {
}

public interface IBeginDragHandler {
    void OnBeginDrag(PointerEventData eventData);
}

public interface IEndDragHandler {
    void OnEndDrag(PointerEventData eventData);
}
