// Stand-in for the A* Pathfinding Project: the scene's path service. There is no graph: the nearest
// node of a point is the point itself, and Scan/UpdateGraphs have nothing to do.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	private void Awake()
	{
		active = this;
	}

	private void OnDestroy()
	{
		if (active == this)
			active = null;
	}

	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		return new NNInfo(new PointNode((Int3)position));
	}

	public void Scan()
	{
	}

	public void UpdateGraphs(GraphUpdateObject ob)
	{
	}
}

public class NNConstraint
{
	public bool distanceXZ;
	public bool walkable = true;
}
