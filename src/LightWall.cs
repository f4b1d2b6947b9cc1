/*
 * Pressing L sets this renderer's emission to bright white and reports the same emission to
 * realtime global illumination.
 */
using UnityEngine;

public class LightWall : MonoBehaviour
{
    private Renderer renderer;
    private Material mat;

    private void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    private void Update()
    {
        //Test the global illumination
        if (Input.GetKeyDown(KeyCode.L))
        {
            var emission = Color.white * Mathf.LinearToGammaSpace(4f);
            // renderer.material gives this renderer its own material instance, so the shared
            // material is left unchanged.
            renderer.material.SetColor("_EmissionColor", emission);

            DynamicGI.SetEmissive(renderer, emission);
        }
    }
}
