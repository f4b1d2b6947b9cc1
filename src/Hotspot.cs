/*
 * Drives one stop of a tour: on start it sizes its trigger sphere and audio range from
 * m_TriggerRadius, finds its parent Tour and any child video and audio players, tints its child
 * images from a palette and sets the text canvas's depth from an image or video canvas. Trigger
 * entry plays that media and, the first time, reports arrival to the Tour, but only for the
 * hotspot whose sibling index matches the Tour's current index. A later exit stops the media and
 * reports leaving. EnsureAboveGroundElements and the selection gizmo both use FindBounds, a
 * world-space box around the child UI rectangles.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class Hotspot : MonoBehaviour
{
    /// <summary>
    /// Target vertical gap between the hotspot's pivot and the lowest corner of its child UI, used
    /// by EnsureAboveGroundElements.
    /// </summary>
    public float m_minHeightOffGround = 0.2f;
    public string m_Title;
    public ColourPalette m_Palette;
    /// <summary>
    /// Index into m_Palette.m_Colours; values outside that array are ignored rather than applied.
    /// </summary>
    [Range(0, 4)] public int m_PaletteIndex;

    public Color m_Color;

    [Header("Trigger")]
    public float m_TriggerRadius;
    
    AudioSource m_audio;
    Tour m_tour;
    VideoPlayer m_player;
    HotspotVideo m_video;
    HotspotAudio m_hotspotAudio;

    Canvas m_textCanvas;
    Canvas m_imgCanvas;
    Canvas m_vidCanvas;

    /// <summary>
    /// Set on the first qualifying trigger entry; it stops the tour from advancing twice and makes
    /// OnTriggerExit do nothing for a hotspot never reached.
    /// </summary>
    bool m_beenSeen = false;


    void Start()
    {
        m_audio = GetComponent<AudioSource>();
        // Audio falloff and the trigger sphere share one radius, so the sound reaches its limit
        // where the trigger ends.
        m_audio.maxDistance = m_TriggerRadius;

        GetComponent<SphereCollider>().radius = m_TriggerRadius;

        m_tour = GetComponentInParent<Tour>();

        // Video is optional; m_video stays null when there is no child VideoPlayer or it lacks a
        // HotspotVideo, and the trigger handlers check for that.
        m_player = GetComponentInChildren<VideoPlayer>();
        if (m_player != null) {
            m_video = m_player.GetComponent<HotspotVideo>();
        }

        m_hotspotAudio = GetComponentInChildren<HotspotAudio>();

        // As in OnValidate, a colour is only applied when the palette is set and the index is
        // within m_Colours.
        if (m_Palette != null && m_PaletteIndex >= 0 && m_PaletteIndex < m_Palette.m_Colours.Length)
            SetColour(m_Palette.m_Colours[m_PaletteIndex]);


        // pin text canvas -> make sure it sits in front of any image or video canvas
        Transform textCanvasChild = transform.Find("HotspotCanvasText");
        if (textCanvasChild != null)
        {
            Vector3 textCanvasPos = textCanvasChild.localPosition;

            Transform imgCanvasChild = transform.Find("HotspotCanvasImg");
            Transform vidCanvasChild = transform.Find("HotspotCanvasVideo");

            if (imgCanvasChild != null)
            {  // img exists need to make sure text is above it
                // The image canvas takes precedence over video; an image at local z 0.5 puts the
                // text at 0.3. With neither, the text keeps its authored z.
                textCanvasPos.z = imgCanvasChild.localPosition.z - 0.2f;
            }
            else if (vidCanvasChild != null)
            {  // vid exists need to make sure text is above it
                textCanvasPos.z = vidCanvasChild.localPosition.z - 0.2f;
            }
            
            textCanvasChild.localPosition = textCanvasPos;

            m_textCanvas = textCanvasChild.GetComponent<Canvas>();
            
            m_imgCanvas = imgCanvasChild != null ? imgCanvasChild.GetComponent<Canvas>() : null;
            m_vidCanvas = vidCanvasChild != null ? vidCanvasChild.GetComponent<Canvas>() : null;
        }
        
        // disable all of the image scaling scripts because we don't want to cover the scene
        FitCanvasToImage[] imageFitters = GetComponentsInChildren<FitCanvasToImage>();
        foreach (FitCanvasToImage imgFit in imageFitters) {
            imgFit.enabled = false;
        }
    }

    /// <summary>
    /// Applies one sorting layer and order to the text canvas and to whichever image and video
    /// canvases Start found, so Start must have run and found the text canvas first.
    /// </summary>
    void SetCanvasSorting(string layer, int order) {
        m_textCanvas.sortingLayerName = layer;
        m_textCanvas.sortingOrder = order;
        
        if (m_imgCanvas != null) {
            m_imgCanvas.sortingLayerName = layer;
            m_imgCanvas.sortingOrder = order;
        }

        if (m_vidCanvas != null) {
            m_vidCanvas.sortingLayerName = layer;
            m_vidCanvas.sortingOrder = order;
        }
    }

    public void OnTriggerEnter()
    {
        // Only the hotspot whose position among its siblings equals the tour's current index
        // reacts, so sibling order decides which hotspot is live.
        if (m_tour.HotspotIndex != transform.GetSiblingIndex())
            return;

        if (m_video != null)
        {
            m_video.Play();
        }

        if (m_hotspotAudio != null)
        {
            m_hotspotAudio.Play();
        }

        // Media restarts on every qualifying entry, but the tour is told of arrival and advanced
        // only once.
        if (m_beenSeen) 
            return;

        m_beenSeen = true;
        m_tour.AtHotspot(true);
        m_tour.NextHotspot();
    }

    public void OnTriggerExit()
    {
        if (m_beenSeen == false)
            return;

        if (m_video != null)
        {
            m_video.Stop();
        }

        if (m_hotspotAudio != null)
        {
            m_hotspotAudio.Stop();
        }

        // The hotspot's own AudioSource is stopped as well as the optional child audio.
        m_audio.Stop();
        m_tour.AtHotspot(false);
        m_tour.LeavingHotspot();
    }

    public void OnValidate()
    {
        m_audio = GetComponent<AudioSource>();
        // Unity calls this in the editor on inspector changes, keeping the collider, audio range
        // and tint in sync before play; unlike Start it also stores the chosen colour in m_Color.
        m_audio.maxDistance = m_TriggerRadius;

        GetComponent<SphereCollider>().radius = m_TriggerRadius;
        if (m_Palette != null && m_PaletteIndex >= 0 && m_PaletteIndex < m_Palette.m_Colours.Length)
        {
            m_Color = m_Palette.m_Colours[m_PaletteIndex];
            SetColour(m_Color);
        }
    }    

    void SetColour(Color color)
    {
        // Expects at least two children, each with a first child carrying an Image; a third child
        // is tinted only when present.
        transform.GetChild(0).GetChild(0).GetComponent<Image>().color = color;
        transform.GetChild(1).GetChild(0).GetComponent<Image>().color = color;

        if (transform.childCount > 2)
            transform.GetChild(2).GetChild(0).GetComponent<Image>().color = color;
    }

    public void EnsureAboveGroundElements()
    {
        Bounds bounds = FindBounds();
        // The bounds always contain the pivot itself, so this distance from the pivot down to the
        // lowest child corner is never negative.
        float dist = transform.position.y - bounds.min.y;
        print(string.Format("Hotspot: {0}; bounds: {1}; Dist to ground: {2}", transform.name, bounds.ToString(), dist));

        if (dist < m_minHeightOffGround)
        {
            // The move is the absolute gap to the minimum: with a minimum of 0.2, a distance of
            // 0.05 gives 0.15 and a distance of 0.5 gives 0.3; an exact match moves nothing.
            dist = m_minHeightOffGround - dist;
        }
        else if (dist > m_minHeightOffGround)
        {
            dist = dist - m_minHeightOffGround;
        }
        else 
        {
            return; 
        }
        
        print(string.Format("Actual dist to move: {0}", dist));

        // do all of the translations at once - try to push up towards the minHeightOffGround
        Transform textCanvasChild = transform.Find("HotspotCanvasText");
        if (textCanvasChild != null)
        {
            // Translate without a Space argument uses each child's local axes, so the shift
            // follows their own y.
            textCanvasChild.Translate(0, dist, 0);
        }
        
        Transform imgCanvasChild = transform.Find("HotspotCanvasImg");
        if (imgCanvasChild != null)
        {
            imgCanvasChild.Translate(0, dist, 0);
        }
        
        Transform vidCanvasChild = transform.Find("HotspotCanvasVideo");
        if (vidCanvasChild != null)
        {
            vidCanvasChild.Translate(0, dist, 0);
        }
    }
    
    private Bounds FindBounds()
    {
        // Starting as a zero-size box at the hotspot's position keeps that point inside the result
        // even when there are no child rectangles.
        Bounds childBounds = new Bounds();
        childBounds.center = transform.position;
        Vector3[] corners = new Vector3[4];
        
        RectTransform[] children = GetComponentsInChildren<RectTransform>();
        foreach (RectTransform child in children)
        {
            // Skips any RectTransform that carries a Hotspot, including this object when it has
            // one, so only child UI rectangles are measured.
            if (child.GetComponent<Hotspot>() == null) {
                child.GetWorldCorners(corners);
                childBounds.Encapsulate(corners[0]);
                childBounds.Encapsulate(corners[1]);
                childBounds.Encapsulate(corners[2]);
                childBounds.Encapsulate(corners[3]);
            }
        }
        return childBounds;
    }
    
    private Bounds FindBoundsRecursive(ref Bounds bounds, RectTransform t)
    {
        Vector3[] corners = new Vector3[4];
        
        foreach (RectTransform child in t) 
        {
            child.GetWorldCorners(corners);
            bounds.Encapsulate(corners[0]);
            bounds.Encapsulate(corners[1]);
            bounds.Encapsulate(corners[2]);
            bounds.Encapsulate(corners[3]);
            FindBoundsRecursive(ref bounds, child);
        }

        return bounds;
    }
    private void OnDrawGizmosSelected()
    {
        // Draws the same box EnsureAboveGroundElements measures against whenever the hotspot is
        // selected in the editor.
        Gizmos.color = Color.magenta;
        Bounds bounds = FindBounds();
        Gizmos.DrawWireCube(bounds.center, bounds.size);
    }
}
