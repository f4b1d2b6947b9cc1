/*
 * A settings panel that loads the committed values into its controls when enabled, and hides
 * itself before passing Apply or Cancel to RuntimeSettings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsDialog : MonoBehaviour
{
    public RuntimeSettings m_Settings;

    private GameObject m_selected;

    private void OnEnable()
    {
        var focus = GetComponentInChildren<Toggle>();
        focus.isOn = m_Settings.m_InvertY;
        // This toggle is kept so that Focus can return selection here when the quit dialog is
        // cancelled.
        m_selected = focus.gameObject;

        var sliders = GetComponentsInChildren<Slider>();
        // Relies on child order: the first slider shows MouseX and the second MouseY.
        sliders[0].value = m_Settings.m_MouseX;
        sliders[1].value = m_Settings.m_MouseY;

        EventSystem.current.SetSelectedGameObject(m_selected);
    }

    public void Focus()
    {
        EventSystem.current.SetSelectedGameObject(m_selected);
    }

    public void Apply()
    {
        gameObject.SetActive(false);

        m_Settings.Apply();
    }

    public void Cancel()
    {
        gameObject.SetActive(false);

        m_Settings.Cancel();
    }
}
