/// <summary>
/// Contract for objects that expose one parameterless Interact action to callers.
/// </summary>
public interface Interactable{
    public void Interact();
}
