// Stand-in for Unity's engine (UnityEngine): UI and event system bases (UnityEngine.UI, UnityEngine.EventSystems) and UnityEngine.SceneManagement.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
    }

    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Empty here; Unity's Selectable changes its highlight state when the pointer enters or
        /// leaves.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
    }
}

namespace UnityEngine.SceneManagement
{
    // Kept without members: src/GLButtonData.cs has `using UnityEngine.SceneManagement;`, which needs the namespace.
    public static class SceneManager
    {
    }
}
