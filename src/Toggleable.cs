/*
 * Flips the object's active state, judged by activeInHierarchy rather than activeSelf.
 */
using UnityEngine;

public class Toggleable : MonoBehaviour
{
    public void Toggle()
    {
        gameObject.SetActive(!gameObject.activeInHierarchy);
    }
}
