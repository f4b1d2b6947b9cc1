using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image scaling: while enabled, keeps this canvas's height at its Image's sprite aspect for its width.
/// </summary>
public class FitCanvasToImage : MonoBehaviour
{
    private void Update()
    {
        var sprite = GetComponentInChildren<Image>().sprite;
        var rect = GetComponent<RectTransform>();
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.width * sprite.rect.height / sprite.rect.width);
    }
}
