/*
 * Presents a menu with one NarrationButton per tour prefab and starts the chosen tour. Buttons
 * report to the NarrationSelection among their parents: selecting or hovering over one shows that
 * tour's title, description and image, and OnSelect() without arguments starts it. Starting a tour
 * replaces any previous one, hides the menu, shows the main UI with the tour title and re-enables
 * camera control. ShowTours reverses this, and once a tour exists the ShowNarrations action hides
 * the menu again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class NarrationButton : MonoBehaviour, ISelectHandler, IPointerEnterHandler
{
    public int m_Index;

    public void OnSelect()
    {
        // Starts the tour at this button's index; the event-driven OnSelect overload and pointer
        // hover only preview it.
        GetComponentInParent<NarrationSelection>().OnStart(m_Index);
    }

    public void SetText(string txt)
    {
        GetComponentInChildren<TMPro.TMP_Text>().text = txt;
    }

    public void OnSelect(BaseEventData eventData)
    {
        GetComponentInParent<NarrationSelection>().OnSelect(m_Index);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponentInParent<NarrationSelection>().OnSelect(m_Index);
    }
}
public class NarrationSelection : MonoBehaviour
{
    [Header("Player")] public GameObject m_Player;
    public GameObject m_MainUI;
    private ChangeCameraMode m_cameraMode;

    [Header("Tours")] public Tour[] m_TourPrefabs;
    public NarrationButton m_TourButtonPrefab;
    public Transform m_Content;
    private Tour m_currentTour;

    private InputAction m_showNarrations;
    private TMPro.TMP_Text m_DescText;
    private Image m_DescImage;

    public EndText m_EndText;
    public Image m_MapImage;

    private void Hide(InputAction.CallbackContext context)
    {
        Hide();
    }

    public void Hide()
    {
        Debug.Log($"Hide narrations; active: {gameObject.activeInHierarchy}; tour: {m_currentTour}");
        // Nothing is hidden before the first tour starts, so the menu cannot be dismissed while no
        // tour exists.
        if (gameObject.activeInHierarchy && m_currentTour != null)
        {
            m_MainUI.SetActive(true);
            gameObject.SetActive(false);
            m_cameraMode.enabled = true;
        }
        Debug.Log($"Hide narrations; active: {gameObject.activeInHierarchy}; tour: {m_currentTour}");
        Debug.Log("--");
    }

    private void Start()
    {
        m_cameraMode = m_Player.GetComponent<ChangeCameraMode>();
        // Depends on child order: the second child holds the description image as its first child
        // and the text as its second.
        var mainCanvas = transform.GetChild(1);
        m_DescImage = mainCanvas.GetChild(0).GetComponent<Image>();
        m_DescImage.preserveAspect = true;
        m_DescText = mainCanvas.GetChild(1).GetComponent<TMPro.TMP_Text>();

        var index = 0;
        foreach (var tour in m_TourPrefabs)
        {
            var tourButton = Instantiate(m_TourButtonPrefab);
            tourButton.SetText(tour.m_Title);
            // Each button's index matches its tour's position in m_TourPrefabs, which is how
            // OnSelect and OnStart find the tour.
            tourButton.m_Index = index++;
            tourButton.transform.SetParent(m_Content, false);
        }

        ShowTours();
    }

    private void OnEnable()
    {
        // The handler is subscribed only while the menu is enabled, so the action does nothing
        // while it is hidden.
        InputSystem.actions["ShowNarrations"].performed += Hide;
    }

    private void OnDisable()
    {
        InputSystem.actions["ShowNarrations"].performed -= Hide;
    }

    public void OnSelect(int index)
    {
        m_DescText.text = "<b>" + m_TourPrefabs[index].m_Title + "</b>\n\n" + m_TourPrefabs[index].m_Description;

        m_DescImage.sprite = m_TourPrefabs[index].m_Image;
    }

    public void OnStart(int index)
    {
        // At most one tour instance exists at a time. It is disabled at once, so its OnDisable clears
        // the old title before the new one is shown; Destroy itself waits for the end of the frame.
        if (m_currentTour != null)
        {
            m_currentTour.gameObject.SetActive(false);
            Destroy(m_currentTour.gameObject);
        }

        // These references are set on the prefab so the new instance carries them.
        m_TourPrefabs[index].m_EndText = m_EndText;
        m_TourPrefabs[index].m_MapImage = m_MapImage;
        m_currentTour = Instantiate(m_TourPrefabs[index]);
        m_cameraMode.enabled = true;
        gameObject.SetActive(false);
        m_MainUI.SetActive(true);
        m_MainUI.GetComponentInChildren<TMPro.TMP_Text>().text = m_currentTour.m_Title;
    }

    public void ShowTours()
    {
        m_MainUI.SetActive(false);
        gameObject.SetActive(true);
        m_cameraMode.enabled = false;

        // Gamepad navigation needs a selected button, so focus goes to the first one.
        if (Gamepad.current != null && Gamepad.current.enabled)
            EventSystem.current.SetSelectedGameObject(m_Content.GetChild(0).gameObject);
    }
}
