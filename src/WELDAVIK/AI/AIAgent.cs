/*
 * Steers a NavMeshAgent through the nodes of an AIPath while animation root motion moves the
 * transform. Start caches the Animator and NavMeshAgent and stops the agent from moving the
 * object, so the agent only plans the route. Update advances to the next node once the remaining
 * distance drops below minimumDistanceToStop, and it feeds local velocity to the X and Z animator
 * parameters. OnAnimatorMove applies the root motion and syncs the agent back to the transform.
 * The animator's IsMoving bool is the shared state that marks a path as active. setPath and
 * startPath use the cached components, so Start must run before them.
 */
using UnityEngine;
using UnityEngine.AI;

namespace WELDAVIK.AI
{
    public class AIAgent : MonoBehaviour
    {
        public AIPath           path;
        public bool             autoStart;
        /// <summary>
        /// Distance threshold in world units: once remainingDistance falls below it, the agent
        /// moves on to the next node.
        /// </summary>
        public float            minimumDistanceToStop = 1.0f;

        private NavMeshAgent    agent;
        private Animator        animator;
        private AIPathNode      currentNode;

        /// <summary>
        /// The hashes are computed once so that per-frame animator calls skip string lookups.
        /// </summary>
        static int              X_HASH = Animator.StringToHash("X");
        static int              Z_HASH = Animator.StringToHash("Z");
        static int              MOVE_HASH = Animator.StringToHash("IsMoving");

        public void setPath(AIPath aPath, bool start = true)
        {
            path = aPath;
            if (start)
            {
                startPath();
            }   
        }

        public void startPath()
        {
            if (path)
            {
                animator.SetBool(MOVE_HASH, true);
                currentNode = path.first();

                Debug.Log("Node: " + currentNode);

                if (!agent.SetDestination(currentNode.transform.position))
                {
                    Debug.Log("Cannot set path! " + currentNode.transform);
                }
                else
                {
                    Debug.Log("Path set: " + currentNode.transform.position + "; " + transform.position);
                }
            }
        }

        public void Start()
        {
            animator = GetComponent<Animator>();
            agent = GetComponent<NavMeshAgent>();
            // The transform is driven by OnAnimatorMove instead, and the agent's simulated
            // position is synced back there.
            agent.updatePosition = false;

            if (autoStart)
            {
                startPath();
            }
            Debug.Log("AIAgent Start()");
        }

        public void Update()
        {
            // IsMoving is the only flag that shows a path is being followed; when it is false,
            // Update does nothing.
            if (animator.GetBool(MOVE_HASH))
            {
                // Frames where the route is still being computed are skipped, since
                // remainingDistance is not meaningful yet.
                if (!agent.pathPending)
                {
                    if (agent.remainingDistance < minimumDistanceToStop)
                    {
                        // next() returns null at the end of a non-looping path, which clears
                        // IsMoving and stops following.
                        currentNode = path.next();
                        if (currentNode)
                        {
                            agent.SetDestination(currentNode.transform.position);
                        }
                        else
                        {
                            animator.SetBool(MOVE_HASH, false);
                            Debug.Log("Setting move to false...");
                        }
                    }
                    else
                    {
                        if (agent.velocity.sqrMagnitude > 0)
                        {
                            // Converts world velocity into this object's local axes for the blend
                            // parameters; moving straight ahead at speed 2 gives X 0 and Z 2.
                            var vel = transform.InverseTransformVector(agent.velocity);
                            animator.SetFloat(X_HASH, vel.x);
                            animator.SetFloat(Z_HASH, vel.z);
                            if (!agent.SetDestination(currentNode.transform.position))
                            {
                                Debug.Log("Cannot set path! " + currentNode.transform);
                            }
                            else
                            {
                                Debug.Log("Path set: " + currentNode.transform.position + "; " + transform.position);
                            }
                        }
                    }
                }
            }
        }

        public void OnAnimatorMove()
        {

            // Root motion supplies the horizontal position, while the height comes from the agent
            // so the character stays on the navmesh surface.
            Vector3 rootPosition = animator.rootPosition;
            rootPosition.y = agent.nextPosition.y;
            transform.position = rootPosition;
            
            // Writing the applied position back keeps the agent's simulated position from drifting
            // away from the transform.
            agent.nextPosition = transform.position;
        }
    }
}
