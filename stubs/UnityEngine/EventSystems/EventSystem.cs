// Stand-in for Unity's EventSystems (UIBehaviour, EventSystem, PointerEventData, pointer handler interfaces): no UI raycasting, so no pointer is ever over UI.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Unity sends this when the RectTransform's size changes.
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class EventSystem : UIBehaviour
    {
        // The first enabled EventSystem on an active GameObject.
        public static EventSystem current => FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled);

        public GameObject currentSelectedGameObject { get; private set; }

        // Nothing is raycast against the UI here, so no pointer is over a UI object.
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}
