// Stand-in for UnityEngine.AI and Unity.AI.Navigation: the walkable ground is the plane at each
// NavMeshSurface's height; agents walk straight toward their destination at their speed.
using System;
using UnityEngine.AI;

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : UnityEngine.MonoBehaviour { }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit { public Vector3 position; public bool hit; }

    public class NavMeshPath { public Vector3[] corners = new Vector3[0]; }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>
        /// Unlike Unity, which finds the nearest point on a baked NavMesh, this stub checks only
        /// the height gap to each live NavMeshSurface's plane and keeps x and z.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            var best = float.MaxValue;
            foreach (var s in Host.Live<Unity.AI.Navigation.NavMeshSurface>())
            {
                var height = s.transform.position.y;
                var d = Math.Abs(sourcePosition.y - height);
                if (d > maxDistance || d >= best) continue;
                best = d;
                hit.position = new Vector3(sourcePosition.x, height, sourcePosition.z);
            }
            return hit.hit = best <= maxDistance;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        const float Reach = 2;
        bool hasPath, follow = true;
        Vector3 next;
        public float speed = 3.5f;
        public int areaMask = NavMesh.AllAreas;
        public Vector3 velocity, destination;
        /// <summary>
        /// Always false here, because a destination is set at once; in Unity this is true while a
        /// path is still being computed.
        /// </summary>
        public bool pathPending => false;
        public bool updatePosition { get => follow; set { follow = value; next = transform.position; } }
        public Vector3 nextPosition { get => follow ? transform.position : next; set => next = value; }
        public bool isOnNavMesh => NavMesh.SamplePosition(nextPosition, out _, 0.1f, areaMask);
        public float remainingDistance => hasPath ? Flat(destination - nextPosition).magnitude : 0;
        static Vector3 Flat(Vector3 v) => new(v.x, 0, v.z);

        void Place(Vector3 p)
        {
            next = p;
            if (follow) transform.position = p;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!NavMesh.SamplePosition(target, out var hit, Reach, areaMask)) return false;
            destination = hit.position;
            return hasPath = true;
        }

        public bool CalculatePath(Vector3 target, NavMeshPath path)
        {
            if (!NavMesh.SamplePosition(target, out var hit, Reach, areaMask)) return false;
            path.corners = new[] { nextPosition, hit.position };
            return true;
        }

        public bool Warp(Vector3 position)
        {
            if (!NavMesh.SamplePosition(position, out var hit, Reach, areaMask)) return false;
            hasPath = false;
            velocity = Vector3.zero;
            Place(hit.position);
            return true;
        }

        public void Move(Vector3 offset)
        {
            if (NavMesh.SamplePosition(nextPosition + offset, out var hit, Reach, areaMask)) Place(hit.position);
        }

        internal void Tick()
        {
            if (!hasPath) return;
            var to = Flat(destination - nextPosition);
            var step = Math.Min(speed * Time.deltaTime, to.magnitude);
            velocity = to.normalized * (step / Time.deltaTime);
            Place(nextPosition + to.normalized * step);
        }
    }
}
