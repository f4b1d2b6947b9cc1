using UnityEngine;

/// <summary>
/// The text shown when a tour is complete.
/// </summary>
public class EndText : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void GotoCorner()
    {
        // Pins the text's top-right corner to its canvas's top-right corner.
        var corners = new Vector3[4];
        GetComponentInParent<Canvas>().GetComponent<RectTransform>().GetWorldCorners(corners);
        var rect = GetComponent<RectTransform>();
        rect.pivot = Vector2.one;
        rect.position = corners[2];
    }
}
