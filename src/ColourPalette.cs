/*
 * Asset holding a list of colours, created from the Assets menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ColourPalette", menuName = "Scriptable Objects/ColourPalette")]
public class ColourPalette : ScriptableObject
{
    public Color[] m_Colours;
}
