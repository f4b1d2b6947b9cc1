/*
 * Shows a VideoPlayer's output on a RawImage once preparation finishes, with play, pause, stop and
 * 10-second seek controls. Stop blanks the image and clears its texture, and TogglePlay takes that
 * missing texture to mean playback has not started, so it goes through Prepare again rather than
 * resuming.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class HotspotVideo : MonoBehaviour
{
    private VideoPlayer m_video;

    private RawImage m_videoImage;

    private IEnumerator Start()
    {
        m_video = GetComponent<VideoPlayer>();
        while (!m_video.isPrepared) yield return 0;
        m_videoImage = GetComponent<RawImage>();
        m_videoImage.color = Color.white;
        m_videoImage.texture = m_video.texture;
        m_video.Play();
    }

    public void Play()
    {
        m_video.Prepare();
        StartCoroutine(Start());
    }

    public void Stop()
    {
        m_video.Stop();
        if (m_videoImage != null)
        {
            m_videoImage.color = Color.black;
            m_videoImage.texture = null;
        }
    }

    public void Skip(float time)
    {
        m_video.time += time;
    }

    public void SkipBack()
    {
        Skip(-10);
    }

    public void SkipFwd()
    {
        Skip(10);
    }

    public void TogglePlay()
    {
        if (m_videoImage == null || m_videoImage.texture == null)
        {
            Play();
        }
        else
        {
            if (m_video.isPlaying)
                m_video.Pause();
            else
                m_video.Play();
        }
    }
}
