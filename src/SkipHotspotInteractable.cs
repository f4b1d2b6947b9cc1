using UnityEngine;

public class SkipHotspotInteractable : MonoBehaviour, Interactable
{
    public void Interact()
    {
        Tour m_Tour = GameObject.FindGameObjectWithTag("tour").GetComponent<Tour>();
        // Advance first so LeavingHotspot sees the new index and can detect completion.
        m_Tour.NextHotspot();
        m_Tour.LeavingHotspot();
    }
}
