/*
 * Fades a URP vignette in, teleports the player to m_Target, then fades the vignette out again.
 * Interact tweens the intensity from 0 to 1 over 0.3 s. OnReady then warps the player's
 * NavMeshAgent, copies the target's rotation and tweens back down. OnComplete finally turns the
 * vignette off, so a full teleport takes about 0.6 s.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class Teleporter : MonoBehaviour, Interactable
{
    public Transform m_Target;
    public Vignette m_Vignette;
    public VolumeProfile m_VolumeProfile;

    void Start()
    {
        // Overwrites any value set in the inspector with the Vignette override read from the
        // profile.
        if (!m_VolumeProfile.TryGet(typeof(Vignette), out m_Vignette))
        {
            Debug.LogWarning("Cannot get Vignettte");
        }
    }

    public void Interact()
    {
        m_Vignette.active = true;

        LeanTween.value(this.gameObject, 0f, 1f, 0.3f)
            .setOnUpdate(OnUpdate)
            .setOnComplete(OnReady);
    }

    public void OnUpdate(float value) 
    {
        m_Vignette.intensity.value = value;
    }

    public void OnReady()
    {
        Transform player = GameObject.FindGameObjectWithTag("Player").transform;

        player.GetComponent<NavMeshAgent>().Warp(m_Target.position);
        player.rotation = m_Target.rotation;
        

        LeanTween.value(this.gameObject, 1f, 0f, 0.3f)
           .setOnUpdate(OnUpdate)
           .setOnComplete(OnComplete);
    }

    public void OnComplete()
    {
        m_Vignette.active = false;
    }


}
