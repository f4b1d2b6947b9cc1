using UnityEngine;
using UnityEngine.UI;

public class ShowUIText : MonoBehaviour
{
    public Text m_uiText;
    public float m_maxHitDistance = 20f;
    private Camera m_camera;

    private readonly Vector3 m_vpCenter = new(0.5f, 0.5f, 0);
    private int m_mask;

    //This function tests if we're looking at an object - and is wht we use
    // to decide if to show the poem text.
    public GameObject CheckGaze()
    {
        RaycastHit hit;
        // Casts from the view centre, no farther than m_maxHitDistance.
        if (Physics.Raycast(m_camera.ViewportPointToRay(m_vpCenter), out hit, m_maxHitDistance, m_mask))
            return hit.collider.gameObject;
        return null;
    }


    // Use this for initialization
    public void Start()
    {
        // Requires an object tagged MainCamera with a Camera to exist at Start.
        m_camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        m_mask = LayerMask.NameToLayer("IgnoreRaycast") << 8 & ~(LayerMask.NameToLayer("Buildings") << 8);
    }

    // Update is called once per frame
    public void Update()
    {
        GameObject go;

        // Runs every frame. While something is gazed at, its text is loaded again each frame.
        if ((go = CheckGaze()) != null)
            try
            {
                Debug.LogError("Hit: " + go.name);
                // The object's name must match a TextAsset under Resources.
                m_uiText.text = Resources.Load<TextAsset>(go.name).text;
                // Resources.Load returns null if /Resources folder or named resource don't exist - caught below ...
            }
            catch
            {
                // Clear exception thrown by handling missing poem files within Assets/Resources...
                Debug.LogError("Cannot find building: " + go.name);
                m_uiText.text = "";
            }
        else
            m_uiText.text = "";
    }
}
