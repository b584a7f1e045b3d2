// Engine stand-in: UnityEngine.UI's Text and Image, and the EventSystems types that the Gvr interfaces name.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public class BaseEventData { }

    /// <summary>
    /// Empty here, unlike Unity's PointerEventData, which carries pointer position, button and
    /// press data.
    /// </summary>
    public class PointerEventData : BaseEventData { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
    }

    public class EventSystem : MonoBehaviour { }

    public struct RaycastResult { }
}
