using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;

/// <summary>
/// Turns the player by the Look action (x: the player's yaw, y: the camera's pitch), scaled by the
/// mouse settings, and walks its NavMeshAgent by the Move action relative to where it faces.
/// </summary>
public class CameraGroundMovement : MonoBehaviour
{
    public float m_MouseX = 0.5f;
    public float m_MouseY = 0.5f;
    public bool m_InvertY;

    private NavMeshAgent m_agent;
    private Transform m_camera;
    private InputAction m_moveAction;
    private InputAction m_lookAction;

    private void Start()
    {
        m_agent = GetComponent<NavMeshAgent>();
        m_camera = GetComponentInChildren<Camera>().transform;
        m_moveAction = InputSystem.actions.FindAction("Move");
        m_lookAction = InputSystem.actions.FindAction("Look");
    }

    public void UpdateSettings(RuntimeSettings settings)
    {
        m_MouseX = settings.m_MouseX;
        m_MouseY = settings.m_MouseY;
        m_InvertY = settings.m_InvertY;
    }

    private void Update()
    {
        var look = m_lookAction.ReadValue<Vector2>();
        transform.Rotate(Vector3.up * (look.x * m_MouseX));
        // Looking up pitches the camera up (a negative x angle) unless Y is inverted.
        m_camera.Rotate(Vector3.right * ((m_InvertY ? look.y : -look.y) * m_MouseY));

        var move = m_moveAction.ReadValue<Vector2>();
        m_agent.Move(transform.rotation * new Vector3(move.x, 0, move.y) * (m_agent.speed * Time.deltaTime));
    }
}
