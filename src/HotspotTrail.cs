/*
 * Draws a trail with a LineRenderer and gives its shared material a scrolling texture offset and a
 * grayscale Perlin noise texture. Start must run first: it creates the 256x256 texture and binds
 * it to the material once, so each later CalcNoise only rewrites and re-uploads that texture's
 * pixels. Every UpdateTrack sets the points, pushes the offset, then drifts the noise origin and
 * rebuilds the whole texture.
 */
using UnityEngine;

public class HotspotTrail : MonoBehaviour
{
    [Header("Noise")] public float scale = 1.0f;
    private LineRenderer m_LineRenderer;

    public float xOrg;
    public float yOrg;

    public float m_TexOffsetSpeed = 2.0f;
    private Vector2 m_texOffset;

    public float m_NoiseOffsetFactor;
    public float m_xOffsetSpeed = 1.0f;
    public float m_yOffsetSpeed = 1.0f;
    public float m_ySinFactor = 1.0f;

    private Texture2D noiseTex;
    private Color[] pix;
    private Renderer rend;

    // Start is called before the first frame update
    private void Start()
    {
        m_LineRenderer = GetComponent<LineRenderer>();
        noiseTex = new Texture2D(256, 256);
        pix = new Color[noiseTex.width * noiseTex.height];

        CalcNoise();

        //Set noise for trail
        m_LineRenderer.sharedMaterial.SetTexture("_NoiseMap", noiseTex);
    }

    private void CalcNoise()
    {
        for (var y = 0.0F; y < noiseTex.height; y++)
        {
            for (var x = 0.0F; x < noiseTex.width; x++)
            {
                // Samples a window of width scale starting at (xOrg, yOrg); with scale 1, pixel x
                // 128 reads xOrg + 0.5. The float counters keep this division fractional.
                var xCoord = xOrg + x / noiseTex.width * scale;
                var yCoord = yOrg + y / noiseTex.height * scale;
                var sample = Mathf.PerlinNoise(xCoord, yCoord);
                pix[(int)y * noiseTex.width + (int)x] = new Color(sample, sample, sample);
            }
        }

        noiseTex.SetPixels(pix);
        noiseTex.Apply();
    }

    public void Reset()
    {
        // Unity also calls Reset in the editor, before Start has cached the renderer, so the null
        // check returns early there.
        if (m_LineRenderer == null) return;

        m_LineRenderer.positionCount = 0;
    }

    /// <summary>
    /// path must be non-null, and its length sets the trail's point count.
    /// </summary>
    public void UpdateTrack(Vector3[] path, Vector3 start)
    {
        var count = path.Length;
        var index = 1;
        m_LineRenderer.positionCount = count;
        //Add an y displacement to the hotspot trail. This is needed when setting the start position
        var displacement = new Vector3(0, 1.15f, 0);
        // Point 0 uses start rather than path[0]; the other points follow the path, and all are
        // raised by the same offset.
        m_LineRenderer.SetPosition(0, start + displacement);
        for (; index < count; index++) m_LineRenderer.SetPosition(index, path[index] + displacement);

        m_LineRenderer.sharedMaterial.SetTextureOffset("_BaseMap", m_texOffset);
        m_LineRenderer.sharedMaterial.SetFloat("_NoiseOffsetFactor", m_NoiseOffsetFactor);
        m_texOffset.x -= m_TexOffsetSpeed * Time.deltaTime;
        // x falls by speed times deltaTime and gains 1 whenever it drops below 1, so after the
        // first frames it stays between 1 and 2.
        if (m_texOffset.x < 1.0f) m_texOffset.x++;
        if (m_texOffset.y < 1.0f) m_texOffset.y++;

        xOrg += m_xOffsetSpeed * Time.deltaTime;
        //Will give us noise Y value
        yOrg = m_yOffsetSpeed * Mathf.Sin(Time.time * m_ySinFactor);
        CalcNoise();
    }
}
