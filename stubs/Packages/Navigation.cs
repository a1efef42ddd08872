// Stand-in for navigation (UnityEngine.AI NavMeshAgent, Unity.AI.Navigation NavMeshSurface): an agent walks straight
// toward its destination on the ground plane at its speed, each frame in game time.
using UnityEngine;
using UnityEngine.AI;

namespace UnityEngine.AI
{
    public sealed class NavMeshData : Object { }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public bool updatePosition = true, updateRotation = true;
        bool hasDest, stopped, placed;
        Vector3 dest, sim, vel;

        Vector3 Current => updatePosition || !placed ? transform.position : sim;
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public bool isOnNavMesh => isActiveAndEnabled;
        /// <summary>
        /// Always false in this stub, unlike Unity's agent, which reports true while a path is
        /// still being computed.
        /// </summary>
        public bool pathPending => false;
        public bool hasPath => hasDest && isActiveAndEnabled;
        public bool isStopped { get => stopped; set => stopped = value; }
        public Vector3 velocity { get => vel; set => vel = value; }
        public float remainingDistance => hasDest ? Flat(dest - Current).magnitude : 0f;
        public Vector3 nextPosition
        {
            get => Current;
            set { sim = value; placed = true; if (updatePosition) transform.position = value; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            dest = target; hasDest = true;
            return true;
        }

        void Update()
        {
            Vector3 pos = Current;
            placed = true;
            float dt = Time.deltaTime;
            if (!hasDest || stopped || speed <= 0 || dt <= 0) { vel = Vector3.zero; sim = pos; return; }
            Vector3 to = Flat(dest - pos);
            float dist = to.magnitude, step = speed * dt;
            // Steps straight toward the destination at full speed, with no acceleration and
            // ignoring stoppingDistance and obstacles; Unity's agent follows a baked path,
            // accelerates and halts at stoppingDistance.
            Vector3 next = dist <= step ? new Vector3(dest.x, pos.y, dest.z) : pos + to / dist * step;
            vel = (next - pos) / dt;
            sim = next;
            if (updatePosition) transform.position = next;
            if (updateRotation && dist > 1e-4f) transform.rotation = Quaternion.LookRotation(to, Vector3.up);
        }
    }
}

namespace Unity.AI.Navigation
{
    // Bakes the walkable ground; agents here walk straight, so the baked data only marks the surface as built.
    public class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData { get; set; }
        public void BuildNavMesh() => navMeshData = new NavMeshData { name = name };
    }
}
