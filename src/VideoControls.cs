/*
 * Forwards each UI-callable stop, skip, play and toggle call straight to the assigned
 * HotspotVideo; it keeps no state of its own.
 */
using UnityEngine;

public class VideoControls : MonoBehaviour
{
    public HotspotVideo m_video;

    public void Stop()
    {
        m_video.Stop();
    }

    public void Back()
    {
        m_video.SkipBack();
    }

    public void Fwd()
    {
        m_video.SkipFwd();
    }

    public void Play()
    {
        m_video.Play();
    }

    public void TogglePlay()
    {
        m_video.TogglePlay();
    }

}
