/*
 * Marker component with no members; AIPath collects one from each child, and AIAgent steers toward
 * its transform position.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------------------------------------------------
//                                                              CLASS AIPATHNODE
//-------------------------------------------------------------------------------------------------------------------------------------

namespace WELDAVIK.AI
{
    public class AIPathNode : MonoBehaviour
    {
    }
}
