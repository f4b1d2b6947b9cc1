// Stand-in for UnityEngine.Video: no decoding; Prepare makes the player prepared, with a texture, on the
// next frame.
namespace UnityEngine.Video;

public class VideoPlayer : Behaviour
{
    int prepared = -1;
    Texture frame;
    public double time;
    public bool isPlaying;
    public bool isPrepared => prepared >= 0 && Time.frameCount > prepared;
    public Texture texture => isPrepared ? frame : null;
    public void Prepare()
    {
        if (prepared >= 0) return;
        prepared = Time.frameCount;
        frame = new Texture();
    }
    public void Play() => isPlaying = true;
    public void Pause() => isPlaying = false;
    public void Stop()
    {
        isPlaying = false;
        time = 0;
        prepared = -1;
    }
}
