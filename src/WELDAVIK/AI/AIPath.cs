/*
 * Builds an ordered list of waypoints from this object's child transforms and hands them out one
 * at a time through a shared cursor. first() rewinds the cursor, and next() advances it, wrapping
 * to the start only when loop is set. Start creates the list, so it must run before either method
 * is called.
 */
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------------------------------------------------------------------------
//                                                              CLASS AIPATH
//-------------------------------------------------------------------------------------------------------------------------------------

namespace WELDAVIK.AI
{
    public class AIPath : MonoBehaviour
    {
        public bool loop;

        /// <summary>
        /// Filled in child order; a child without an AIPathNode adds a null entry.
        /// </summary>
        private List<AIPathNode> path;
        private int             currentNodeIndex;

        //-----------------------------------------------------------------------
        //                               START
        //-----------------------------------------------------------------------

        public void Start()
        {
            currentNodeIndex = 0;
            path = new List<AIPathNode>();
            foreach (Transform t in transform)
            {
                path.Add(t.GetComponent<AIPathNode>());
                print("Adding: " + t.position);
            }
        }

        //-----------------------------------------------------------------------
        //                            first
        //-----------------------------------------------------------------------

        public AIPathNode first()
        {
            // On an empty path this returns null and leaves the index unchanged.
            if (path.Count > 0)
            {
                currentNodeIndex = 0;
                return path[0];
            }
            return null;
        }

        //-----------------------------------------------------------------------
        //                            NEXT
        //-----------------------------------------------------------------------

        public AIPathNode next()
        {
            // The pre-increment moves the cursor before the bounds check: with 3 nodes and index
            // 2, it becomes 3, so a looping path returns path[0] and resets to 0, and otherwise
            // returns null.
            if (++currentNodeIndex < path.Count)
                return path[currentNodeIndex];
            else if (loop)
                return first();
            return null;
        }
    }
}
