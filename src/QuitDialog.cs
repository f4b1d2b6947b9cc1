/*
 * A quit confirmation: Apply closes it and quits the application, and Cancel closes it and returns
 * focus to the settings dialog's remembered control.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuitDialog : MonoBehaviour
{
    public SettingsDialog m_SettingsDialog;

    public void OnEnable()
    {
        //Set focus to the Quit button
        EventSystem.current.SetSelectedGameObject(GetComponentInChildren<Button>().gameObject);
    }

    public void Apply()
    {
        gameObject.SetActive(false);
        Application.Quit();
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
        m_SettingsDialog.Focus();
    }
}
