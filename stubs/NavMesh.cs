// Stand-in for Unity 5's navigation: the walkable surface is the plane y = 0 and every path is a straight line.
namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = Drop(sourcePosition) };
            // areaMask is ignored, and success only compares the height above y = 0 with
            // maxDistance; Unity searches the baked NavMesh within maxDistance and honors the
            // mask.
            return Mathf.Abs(sourcePosition.y) <= maxDistance;
        }

        internal static Vector3 Drop(Vector3 p) => new Vector3(p.x, 0f, p.z);
    }

    public class NavMeshAgent : Behaviour
    {
        public bool updatePosition = true, updateRotation = true;
        public Vector3 nextPosition = Vector3.zero;
        public float speed = 3.5f, stoppingDistance;
        public bool hasPath { get; private set; }
        Vector3 destination;

        public NavMeshPathStatus pathStatus => hasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
        public NavMeshPath path => new NavMeshPath { corners = hasPath ? new[] { NavMesh.Drop(nextPosition), destination } : new Vector3[0] };

        public Vector3 desiredVelocity
        {
            get
            {
                Vector3 toGo = destination - NavMesh.Drop(nextPosition);
                float left = toGo.magnitude;
                return hasPath && left > stoppingDistance && left > 0.01f ? toGo * (speed / left) : Vector3.zero;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = NavMesh.Drop(target);
            return hasPath = true;
        }

        public void ResetPath() => hasPath = false;

        public bool FindClosestEdge(out NavMeshHit hit)
        {
            // This stub never finds an edge; Unity returns true with the nearest NavMesh boundary
            // point.
            hit = default;
            return false;
        }
    }
}
