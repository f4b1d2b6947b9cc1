/*
 * Skips the current hotspot, advancing the tour and showing the end text when the skip passes the
 * last one.
 */
using UnityEngine;

public class SkipHotspotInteractable : MonoBehaviour, Interactable
{
    public void Interact()
    {
        Tour tour = GameObject.FindGameObjectWithTag("tour").GetComponent<Tour>();
        tour.NextHotspot();
        tour.LeavingHotspot();
    }
}
