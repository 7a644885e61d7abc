// Plain stand-in for Unity's UnityEngine.AI (navigation), written for this project: the level is one flat walkable plane.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 source, Vector3 target, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { source, target };
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            return true;
        }
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public struct NavMeshHit
    {
    }
}
