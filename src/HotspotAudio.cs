/*
 * Wraps an assigned AudioSource that Hotspot plays and stops on trigger, and adds ten-second
 * seeking and a play toggle.
 */
using UnityEngine;

public class HotspotAudio : MonoBehaviour
{
    public AudioSource m_AudioSource;
    const float m_skipTime = 10;

    public void Stop()
    {
        m_AudioSource.Stop();
    }

    public void Back()
    {
        m_AudioSource.time -= m_skipTime;
    }

    public void Fwd()
    {
        m_AudioSource.time += m_skipTime;
    }

    public void Play()
    {
        m_AudioSource.Play();
    }

    public void TogglePlay() {
        if (m_AudioSource.isPlaying) {
            // Pause keeps the playback position, so the next Play resumes.
            m_AudioSource.Pause();
            return;
        }

        m_AudioSource.Play();
    }
}
