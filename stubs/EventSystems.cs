// Stand-in for UnityEngine.EventSystems: the current event system remembers the selection and tells the
// selected object's ISelectHandlers.
namespace UnityEngine.EventSystems;

public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }
public class PointerEventData : BaseEventData { public PointerEventData(EventSystem eventSystem) : base(eventSystem) { } }
public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }

public class EventSystem : MonoBehaviour
{
    public static EventSystem current;
    public GameObject currentSelectedGameObject { get; private set; }
    void OnEnable() => current = this;
    /// <summary>
    /// Unlike Unity, no OnDeselect reaches the previous selection; only the new one's
    /// ISelectHandlers are told.
    /// </summary>
    public void SetSelectedGameObject(GameObject selected)
    {
        currentSelectedGameObject = selected;
        if (selected == null) return;
        foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
    }
}
