/*
 * Holds mouse sensitivity and Y inversion twice: as committed public values and as pending private
 * copies that the dialog callbacks edit. Apply commits the pending values, passes them to the
 * camera movement and saves them to PlayerPrefs, while Cancel discards pending edits. Both
 * re-enable camera mode switching.
 */
using UnityEngine;

public class RuntimeSettings : MonoBehaviour
{
    public bool m_InvertY;
    public float m_MouseX = 0.5f;
    public float m_MouseY = 0.5f;

    public ChangeCameraMode m_ChangeCameraMode;
    public CameraGroundMovement m_CameraGroundMovement;

    private float m_mouseX = 0.5f;
    private float m_mouseY = 0.5f;
    private bool m_invertY;
    private const string sInvertMouse = "InvertMouse";
    private const string sMouseX = "MouseX";
    private const string sMouseY = "MouseY";

    private void Awake()
    {
        // Stored values replace the inspector defaults in both copies; inversion is saved as 1 or
        // 0, and any positive value reads as true.
        if (PlayerPrefs.HasKey(sInvertMouse)) m_InvertY = m_invertY = PlayerPrefs.GetInt(sInvertMouse) > 0;
        if (PlayerPrefs.HasKey(sMouseX)) m_MouseX = m_mouseX = PlayerPrefs.GetFloat(sMouseX);
        if (PlayerPrefs.HasKey(sMouseY)) m_MouseY = m_mouseY = PlayerPrefs.GetFloat(sMouseY);
        // The camera starts with the restored values, before the dialog is ever opened.
        m_CameraGroundMovement.UpdateSettings(this);
    }

    public void OnInvert(bool value)
    {
        m_invertY = value;
    }

    public void OnMouseX(float value)
    {
        m_mouseX = value;
    }

    public void OnMouseY(float value)
    {
        m_mouseY = value;
    }


    public void Apply()
    {
        m_MouseX = m_mouseX;
        m_MouseY = m_mouseY;

        m_InvertY = m_invertY;
        m_CameraGroundMovement.UpdateSettings(this);
        m_ChangeCameraMode.enabled = true;

        // The pending and committed values match at this point, so saving either gives the same
        // result.
        PlayerPrefs.SetInt(sInvertMouse, m_InvertY ? 1 : 0);
        PlayerPrefs.SetFloat(sMouseX, m_mouseX);
        PlayerPrefs.SetFloat(sMouseY, m_mouseY);
    }

    public void Cancel()
    {
        m_mouseX = m_MouseX;
        m_mouseY = m_MouseY;

        m_invertY = m_InvertY;
        m_ChangeCameraMode.enabled = true;
    }
}
