using UnityEngine.EventSystems;

/// <summary>
/// Handler that receives pointer data while a pointer hovers over an object.
/// </summary>
public interface IGvrPointerHoverHandler : IEventSystemHandler
{
    void OnGvrPointerHover(PointerEventData eventData);
}
