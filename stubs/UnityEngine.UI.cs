// Stand-in for UnityEngine.UI (the uGUI package): the graphics and controls the scripts read and set, as values.
namespace UnityEngine.UI;

public class Graphic : MonoBehaviour { public Color color = Color.white; }
public class Image : Graphic
{
    public Sprite sprite;
    public bool preserveAspect;
}
public class RawImage : Graphic { public Texture texture; }
public class Text : Graphic { public string text = ""; }
public class Selectable : MonoBehaviour { }
public class Button : Selectable { }
public class Toggle : Selectable { public bool isOn; }
public class Slider : Selectable { public float value; }
