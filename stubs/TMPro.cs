// Stand-in for TextMesh Pro: a text component holding its string.
namespace TMPro;

public class TMP_Text : UnityEngine.MonoBehaviour { public string text = ""; }
