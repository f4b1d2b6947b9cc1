/*
 * Each press of the "Attack" action casts a ray from the camera's viewport centre and calls
 * Interact on every Interactable on the hit object and its parents.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Interactor : MonoBehaviour
{
    public Camera m_Camera;

    private InputAction m_interactAction;
    private int LayersMask;

    private readonly Vector3 HalfView = new(0.5f, 0.5f, 0f);
    private float QuitTimer = -1f;

    private void Start()
    {
        LayersMask = 1 << LayerMask.NameToLayer("Interact");
        m_interactAction = InputSystem.actions.FindAction("Attack");
    }

    public void Interact()
    {
        // Only colliders on the "Interact" layer within 10 units count; trigger colliders are
        // ignored.
        if (Physics.Raycast(m_Camera.ViewportPointToRay(HalfView), out var hitInfo, 10, LayersMask,
                QueryTriggerInteraction.Ignore))
            foreach (var obj in hitInfo.transform.GetComponentsInParent<Interactable>())
                if (obj != null)
                    obj.Interact();
    }

    private void Update()
    {
        if (m_interactAction.WasPressedThisFrame()) Interact();
    }
}
