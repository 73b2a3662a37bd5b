// Stand-in for the A* Pathfinding Project (namespace Pathfinding): paths are the straight segment from
// start to end, handed to the caller's callback at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	// Integer position in millimetres, as graph nodes store it.
	public struct Int3
	{
		public const int Precision = 1000;
		public int x, y, z;

		public Int3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static explicit operator Int3(Vector3 v)
		{
			return new Int3((int)Math.Round(v.x * Precision), (int)Math.Round(v.y * Precision), (int)Math.Round(v.z * Precision));
		}

		public static explicit operator Vector3(Int3 i)
		{
			return new Vector3(i.x / (float)Precision, i.y / (float)Precision, i.z / (float)Precision);
		}
	}

	public abstract class GraphNode
	{
		public Int3 position;
	}

	public class PointNode : GraphNode
	{
		public PointNode(Int3 position)
		{
			this.position = position;
		}
	}

	public struct NNInfo
	{
		public GraphNode node;

		public NNInfo(GraphNode node)
		{
			this.node = node;
		}
	}

	public class GraphUpdateObject
	{
		public Bounds bounds;

		public GraphUpdateObject(Bounds b)
		{
			bounds = b;
		}
	}

	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
		/// <summary>
		/// This is never set true here; A* sets it when a search fails.
		/// </summary>
		public bool error { get; protected set; }
		public string errorLog { get; protected set; }
	}

	public class ABPath : Path
	{
		public Vector3 startPoint;
		public Vector3 endPoint;

		public ABPath(Vector3 start, Vector3 end)
		{
			startPoint = start;
			endPoint = end;
			vectorPath.Add(start);
			vectorPath.Add(end);
			errorLog = string.Empty;
		}
	}

	public class Seeker : MonoBehaviour
	{
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			ABPath path = new ABPath(start, end);
			// The callback runs before StartPath returns; A* calls back once its search finishes.
			if (callback != null)
				callback(path);
			return path;
		}
	}
}
