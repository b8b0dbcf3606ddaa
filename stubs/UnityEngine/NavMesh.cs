// Stand-in for the Unity engine's navigation queries (NavMesh, NavMeshHit, NavMeshPath): written
// from the game's calls, not from the engine's source. No nav mesh is baked: the world is taken as
// one open floor, so a point samples to itself and a path is the straight line to its end.
namespace UnityEngine
{
	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up };
			return true;
		}
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			return true;
		}
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
	}

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}
}
