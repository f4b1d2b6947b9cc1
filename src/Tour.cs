/*
 * Runs a guided tour whose child transforms are the hotspots, skipping any child whose name
 * contains "_trans". Start gathers the player's NavMeshAgent, the path surface and its
 * HotspotTrail. It then waits one frame and sends the player to the chosen entrance through the
 * Teleporter on this object. Each frame, Update paths the agent to the current hotspot and feeds
 * the path corners to the trail. NextHotspot advances the index, and LeavingHotspot shows the end
 * text once the index reaches the active hotspot count. AtHotspot pauses trail updates while the
 * player stands at a hotspot.
 */
using System.Collections;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Tour : MonoBehaviour
{
    public enum StartEntrance { One, Two }

    public string m_Title;
    public string m_Description;
    public Sprite m_Image;
    public Sprite m_Map;

    /// <summary>
    /// Set by AtHotspot; while it is true, Update leaves the trail alone.
    /// </summary>
    bool m_atHotspot = false;

    public StartEntrance m_StartEntrance;

    NavMeshAgent m_agent;
    NavMeshSurface m_surface;
    Transform m_currentHotspot;
    /// <summary>
    /// Child index of the hotspot the player is heading to; it reaches m_activeHotspots when the
    /// tour ends.
    /// </summary>
    int m_currentHotspotIndex;
    NavMeshPath m_Path;
    HotspotTrail m_trail;
    Vector3[] m_points;
    Vector2 m_texOffset;

    public float m_TexOffsetSpeed = -2f;
    public EndText m_EndText;

    public Image m_MapImage;

    /// <summary>
    /// Count of active Hotspot components, found in Start, or in edit mode by OnDrawGizmosSelected.
    /// </summary>
    int m_activeHotspots = 0;

    InputAction m_showMapAction;


    public float m_HotspotRadius;

    public bool IsComplete
    {
        get { 
            // Index 0 never counts as complete, even with no hotspots.
            return ( m_currentHotspotIndex > 0 && m_activeHotspots <= m_currentHotspotIndex);
        }
    }

    public int HotspotIndex
    {
        get { return m_currentHotspotIndex; }
    }

    /// <summary>
    /// Pushes the shared radius to every hotspot child before any Start runs, so the height offset
    /// read in Start already uses it.
    /// </summary>
    void Awake()
    {
        foreach(Transform t in transform)
        {
            if (!t.name.Contains("_trans"))
            {
                t.GetComponent<Hotspot>().m_TriggerRadius = m_HotspotRadius;
            }
        }
    }

    IEnumerator Start()
    {
        m_showMapAction = InputSystem.actions.FindAction("ShowMap");

        m_agent = GameObject.FindGameObjectWithTag("Player").GetComponent<NavMeshAgent>();
        m_surface = GameObject.FindGameObjectWithTag("path").GetComponent<NavMeshSurface>();
        m_Path = new NavMeshPath();
        m_trail = m_surface.GetComponent<HotspotTrail>();

        m_MapImage.sprite = m_Map;

        // GetComponentsInChildren skips inactive objects by default, so only active hotspots are
        // counted.
        m_activeHotspots = GetComponentsInChildren<Hotspot>().Length;

        m_points = new Vector3[m_activeHotspots];
        int index = 0;
        // Points are lifted by the first child's trigger radius; with a radius of 2, a hotspot at
        // y 0 gives a trail point at y 2.
        Vector3 offsetY = new Vector3(0, transform.GetChild(0).GetComponent<Hotspot>().m_TriggerRadius, 0);
        foreach (Transform t in transform)
        {
            if (t.gameObject.activeInHierarchy && !t.name.Contains("_trans"))
            {
                // Inactive and "_trans" children are skipped, keeping index within the active
                // hotspot count.
                m_points[index++] = t.position + offsetY;
            }
        }

        m_MapImage.gameObject.SetActive(false);


        yield return 0; // allow surface to create mesh

        // The entrance tag chosen in the inspector becomes the Teleporter target, and Interact
        // fades the vignette and warps the player there.
        Teleporter t1 = GetComponent<Teleporter>();
        if (m_StartEntrance == StartEntrance.One)
        {
            t1.m_Target = GameObject.FindGameObjectWithTag("entrance1").transform;
        }
        else
        {
            t1.m_Target = GameObject.FindGameObjectWithTag("entrance2").transform;
        }
        t1.Interact();

    }


    /// <summary>
    /// Clears the trail, blanks the main_title text if such an object exists, and hides the end
    /// text.
    /// </summary>
    private void OnDisable()
    {
        m_trail.Reset();
        GameObject mt = GameObject.FindGameObjectWithTag("main_title");
        if(mt != null)
        {
            mt.GetComponent<TMPro.TMP_Text>().text = "";
        }

        m_EndText.Hide();
    }

    void OnEnable()
    {
        m_EndText.Hide();
    }


    /// <summary>
    /// Entering stops Update from redrawing the trail; either way the current trail is cleared.
    /// </summary>
    public void AtHotspot(bool entering)
    {
        m_atHotspot = entering;
        m_trail.Reset();
    }


    /// <summary>
    /// Only advances the index and logs; the end text comes from LeavingHotspot, which
    /// SkipHotspotInteractable calls right after this.
    /// </summary>
    public void NextHotspot()
    {
        ++m_currentHotspotIndex;
        if (m_currentHotspotIndex >= m_activeHotspots)
        {
            Debug.LogWarning("Final Hotspot");
        }
    }

    /// <summary>
    /// With 3 active hotspots, the third NextHotspot makes the index 3, so the next LeavingHotspot
    /// starts ShowEndText.
    /// </summary>
    public void LeavingHotspot()
    {
        if (m_currentHotspotIndex >= m_activeHotspots)
        {
            StartCoroutine(ShowEndText());
            Debug.LogWarning("TOUR COMPLETE");
        }
    }

    /// <summary>
    /// Shows the end text, waits one frame and then four seconds, then moves the text to the
    /// corner.
    /// </summary>
    IEnumerator ShowEndText()
    {
        m_EndText.gameObject.SetActive(true);
        yield return 0;
        Debug.LogFormat("EndText active 1: {0}", m_EndText.gameObject.activeInHierarchy);

        yield return new WaitForSeconds(4);
        Debug.LogFormat("EndText active 2: {0}", m_EndText.gameObject.activeInHierarchy);
        m_EndText.GotoCorner();
    }

    /// <summary>
    /// Snaps every child, "_trans" ones included, to the nearest NavMesh point within 20 units; a
    /// child with no point in range stays put and is logged.
    /// </summary>
    public void PlaceHotspotsOnSurface()
    {
        foreach (Transform t in transform)
        {
            if (NavMesh.SamplePosition(t.position, out NavMeshHit hit, 20, NavMesh.AllAreas))
            {
                t.position = hit.position;
            }
            else
            {
                Debug.LogError($"Cannot place hotspot {t.name} ({t.GetSiblingIndex()})");
            }
        }
    }

    public void PlaceElementsAboveSurface()
    {
        foreach (Transform hotspot in transform)
        {
            if (!hotspot.name.Contains("_trans"))
                hotspot.GetComponent<Hotspot>().EnsureAboveGroundElements();
        }
    }

    /// <summary>
    /// In edit mode the points are rebuilt from the Hotspot components on each draw; in play mode
    /// the points built by Start are drawn.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        // Update for Editor only
        if (!Application.isPlaying)
        {
            Hotspot[] hotspots = GetComponentsInChildren<Hotspot>();
            m_activeHotspots = hotspots.Length;

            m_points = new Vector3[m_activeHotspots];
            Vector3 offsetY = new Vector3(0, transform.GetChild(0).GetComponent<Hotspot>().m_TriggerRadius, 0);
            for (int i = 0; i < m_activeHotspots; ++i)
            {
                m_points[i] = hotspots[i].transform.position + offsetY;
            }
        }

        Gizmos.color = Color.red;
        // Passing false leaves the strip open, so the last hotspot is not joined back to the
        // first.
        Gizmos.DrawLineStrip(m_points, false);
    }

    void Update()
    {
        // only update if not yet complete
        if (m_currentHotspotIndex < 0 || m_activeHotspots <= m_currentHotspotIndex)
        {
            return;
        }

        m_currentHotspot = transform.GetChild(m_currentHotspotIndex);


        // use sample position so we are always on navmesh so we can get path
        if (NavMesh.SamplePosition(m_currentHotspot.position, out NavMeshHit hit, 5, m_agent.areaMask) &&
            m_agent.isOnNavMesh && m_agent.CalculatePath(hit.position, m_Path) && !m_atHotspot)
        {
                // The trail is rebuilt from the path corners and the agent's current position.
                m_trail.UpdateTrack(m_Path.corners, m_agent.transform.position);
        }       

        // SamplePosition is the first operand of the condition above, so hit is always filled
        // here; the plus key warps the agent next to the current hotspot.
        if (hit.hit && (UnityEngine.Input.GetKeyDown(KeyCode.KeypadPlus) || UnityEngine.Input.GetKeyDown(KeyCode.Plus)))
        {
            // Example: with forward (0,0,1) and hit at (10,0,10), the agent lands at (10,0,5),
            // turned to face the hotspot.
            Vector3 inFrontOf = m_currentHotspot.forward * 5;
            m_agent.Warp(hit.position - inFrontOf);
            m_agent.transform.LookAt(hit.position);
        }

        // The ShowMap action toggles the map image, but only when a map sprite is set.
        if (m_showMapAction.WasPerformedThisFrame())
        {
            if(m_Map != null)
                m_MapImage.gameObject.SetActive(!m_MapImage.gameObject.activeInHierarchy);
        }
    }


}
