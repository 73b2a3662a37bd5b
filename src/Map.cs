using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Sector grid laid over the playable bounds of /PlayArea. Each sector remembers the object that
/// occupies it; roads and road entries are found in the scene.
/// </summary>
public class Map : MonoBehaviour
{
	public static readonly float SECTOR_SIZE = 0.5f;

	/// <summary>
	/// Tolerance so that bounds lying exactly on sector edges do not spill into the next sector.
	/// </summary>
	private const float EDGE_TOLERANCE = 0.01f;

	public delegate bool SectorVisitor(Object[,] sectors, int sectorX, int sectorY);

	[SerializeField] private Collider _playableArea;
	[SerializeField] private Transform[] _vehicleRespawnPoints;

	private Rect _playableBounds;
	private Object[,] _sectors;
	private int _width;
	private int _height;

	private Dictionary<string, Road> _roads;
	private List<Waypoint> _roadEntries;

	void Awake()
	{
		if (_playableArea == null)
		{
			_playableArea = GetComponent<Collider>();
		}

		Bounds bounds;
		if (_playableArea != null)
		{
			bounds = _playableArea.bounds;
		}
		else
		{
			Renderer r = GetComponent<Renderer>();
			bounds = r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
		}
		_playableBounds = new Rect(bounds.min.x, bounds.min.z, bounds.size.x, bounds.size.z);

		_width = Mathf.Max(0, Mathf.CeilToInt(_playableBounds.width / SECTOR_SIZE - EDGE_TOLERANCE));
		_height = Mathf.Max(0, Mathf.CeilToInt(_playableBounds.height / SECTOR_SIZE - EDGE_TOLERANCE));
		_sectors = new Object[_width, _height];

		if (_vehicleRespawnPoints == null || _vehicleRespawnPoints.Length == 0)
		{
			Transform points = transform.Find("VehicleRespawnPoints");
			if (points != null)
			{
				_vehicleRespawnPoints = new Transform[points.childCount];
				for (int i = 0; i < points.childCount; i++)
				{
					_vehicleRespawnPoints[i] = points.GetChild(i);
				}
			}
		}
	}

	#region Sectors

	public void GetCoordinates(Vector3 position, out int x, out int y)
	{
		x = Mathf.FloorToInt((position.x - _playableBounds.xMin) / SECTOR_SIZE);
		y = Mathf.FloorToInt((position.z - _playableBounds.yMin) / SECTOR_SIZE);
	}

	/// <summary>
	/// Centre of the sector on the ground plane.
	/// </summary>
	public Vector3 GetSectorPosition(int x, int y)
	{
		return new Vector3(_playableBounds.xMin + (x + 0.5f) * SECTOR_SIZE, 0, _playableBounds.yMin + (y + 0.5f) * SECTOR_SIZE);
	}

	public Object GetObject(int x, int y)
	{
		return IsInGrid(x, y) ? _sectors[x, y] : null;
	}

	public Vector3 GetSizeInSectors(Bounds bounds)
	{
		return new Vector3(SizeInSectors(bounds.size.x), SizeInSectors(bounds.size.y), SizeInSectors(bounds.size.z));
	}

	/// <summary>
	/// Offset of the sector grid from the world multiples of SECTOR_SIZE, on x and z.
	/// </summary>
	public Vector2 dragPositionOffset
	{
		get { return new Vector2(Mathf.Repeat(_playableBounds.xMin, SECTOR_SIZE), Mathf.Repeat(_playableBounds.yMin, SECTOR_SIZE)); }
	}

	public Rect PlayableBounds
	{
		get { return _playableBounds; }
	}

	public bool IsInPlayableBounds(Bounds bounds)
	{
		return bounds.min.x >= _playableBounds.xMin - EDGE_TOLERANCE && bounds.max.x <= _playableBounds.xMax + EDGE_TOLERANCE
			&& bounds.min.z >= _playableBounds.yMin - EDGE_TOLERANCE && bounds.max.z <= _playableBounds.yMax + EDGE_TOLERANCE;
	}

	/// <summary>
	/// Calls the action for every sector of the grid the bounds cover, with its occupant.
	/// </summary>
	public void ForEach(Bounds bounds, Action<Object, int, int> action)
	{
		int minX, minY, maxX, maxY;
		GetSectorRange(bounds, out minX, out minY, out maxX, out maxY);
		for (int x = Mathf.Max(0, minX); x <= Mathf.Min(_width - 1, maxX); x++)
		{
			for (int y = Mathf.Max(0, minY); y <= Mathf.Min(_height - 1, maxY); y++)
			{
				action(_sectors[x, y], x, y);
			}
		}
	}

	/// <summary>
	/// True when the visitor accepts every sector the bounds cover. Bounds reaching out of the grid
	/// are refused.
	/// </summary>
	public bool IterateCollidingSectors(Bounds bounds, SectorVisitor visitor)
	{
		int minX, minY, maxX, maxY;
		GetSectorRange(bounds, out minX, out minY, out maxX, out maxY);
		if (!IsInGrid(minX, minY) || !IsInGrid(maxX, maxY))
		{
			return false;
		}
		for (int x = minX; x <= maxX; x++)
		{
			for (int y = minY; y <= maxY; y++)
			{
				if (!visitor(_sectors, x, y))
				{
					return false;
				}
			}
		}
		return true;
	}

	public bool IsOnFreeSpace(Bounds bounds)
	{
		return IterateCollidingSectors(bounds, (sectors, x, y) => sectors[x, y] == null);
	}

	/// <summary>
	/// Sectors already held by another object keep it unless overwrite accepts that object.
	/// </summary>
	public void MarkSectorsUsed(Bounds bounds, Object owner, Func<Object, bool> overwrite = null)
	{
		ForEach(bounds, (current, x, y) => {
			if (current == null || current == owner || (overwrite != null && overwrite(current)))
			{
				_sectors[x, y] = owner;
			}
		});
	}

	public void MarkSectorsFree(Bounds bounds, MapObject owner)
	{
		ForEach(bounds, (current, x, y) => {
			if (current == owner)
			{
				_sectors[x, y] = null;
			}
		});
	}

	/// <summary>
	/// Looks for free sectors of the same size, nearest to the bounds first, ring by ring.
	/// </summary>
	public bool FindSpaceForBounds(Bounds bounds, out Vector3 center)
	{
		int maxRadius = Mathf.Max(_width, _height);
		for (int radius = 0; radius <= maxRadius; radius++)
		{
			for (int dx = -radius; dx <= radius; dx++)
			{
				for (int dy = -radius; dy <= radius; dy++)
				{
					if (Mathf.Abs(dx) != radius && Mathf.Abs(dy) != radius)
					{
						continue;
					}
					Bounds candidate = bounds;
					candidate.center = bounds.center + new Vector3(dx * SECTOR_SIZE, 0, dy * SECTOR_SIZE);
					if (IsInPlayableBounds(candidate) && IsOnFreeSpace(candidate))
					{
						center = candidate.center;
						return true;
					}
				}
			}
		}
		center = bounds.center;
		return false;
	}

	private void GetSectorRange(Bounds bounds, out int minX, out int minY, out int maxX, out int maxY)
	{
		minX = Mathf.FloorToInt((bounds.min.x - _playableBounds.xMin) / SECTOR_SIZE + EDGE_TOLERANCE);
		minY = Mathf.FloorToInt((bounds.min.z - _playableBounds.yMin) / SECTOR_SIZE + EDGE_TOLERANCE);
		maxX = Mathf.CeilToInt((bounds.max.x - _playableBounds.xMin) / SECTOR_SIZE - EDGE_TOLERANCE) - 1;
		maxY = Mathf.CeilToInt((bounds.max.z - _playableBounds.yMin) / SECTOR_SIZE - EDGE_TOLERANCE) - 1;
		// Bounds thinner than a sector still cover the sector they lie in.
		maxX = Mathf.Max(minX, maxX);
		maxY = Mathf.Max(minY, maxY);
	}

	private bool IsInGrid(int x, int y)
	{
		return x >= 0 && y >= 0 && x < _width && y < _height;
	}

	private static int SizeInSectors(float size)
	{
		return Mathf.Max(1, Mathf.CeilToInt(size / SECTOR_SIZE - EDGE_TOLERANCE));
	}

	#endregion

	#region Roads

	/// <summary>
	/// Roads are keyed by their object name without spaces, as saved orders store them.
	/// </summary>
	public Road GetRoad(string name)
	{
		Road road;
		return name != null && roads.TryGetValue(name.Replace(" ", string.Empty), out road) ? road : null;
	}

	public Road GetRandomRoad(Func<Road, bool> filter)
	{
		List<Road> matching = roads.Values.Where(filter).ToList();
		return matching.Count > 0 ? matching[Random.Range(0, matching.Count)] : null;
	}

	public Waypoint GetRandomRoadEntry()
	{
		if (_roadEntries == null)
		{
			_roadEntries = FindObjectsOfType<Waypoint>().Where(w => w.isEntry).ToList();
		}
		return _roadEntries.Count > 0 ? _roadEntries[Random.Range(0, _roadEntries.Count)] : null;
	}

	private Dictionary<string, Road> roads
	{
		get
		{
			if (_roads == null)
			{
				_roads = new Dictionary<string, Road>();
				foreach (Road road in FindObjectsOfType<Road>())
				{
					_roads[road.name.Replace(" ", string.Empty)] = road;
				}
			}
			return _roads;
		}
	}

	public Transform[] vehicleRespawnPoints
	{
		get { return _vehicleRespawnPoints; }
	}

	#endregion

	/// <summary>
	/// Places a new pet next to the home, as one obtained during play.
	/// </summary>
	public void InstantiatePet(Type petType)
	{
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.GetAnimalName(petType.Name), o => {
			Pet pet = o.GetComponent<Pet>();
			Transform spawnPoint = GameController.home.rewardSpawnPoint;
			Vector3 origin = spawnPoint != null ? spawnPoint.position : GameController.home.transform.position;
			o.transform.position = pet.movement.PickClearClosePosition(origin);
			// Registered before it gets a parent, so it counts as newly added to the farm.
			pet.OnBeforeMapPlace();
			o.transform.SetParent(transform, true);
			Events.Trigger(GameEvent.Type.MAP_OBJECT_PLACED, pet);
			Events.Trigger(GameEvent.Type.PET_CHOSEN, petType);
		});
	}

	public static void UpdateMapGraph(GraphUpdateObject graphUpdate)
	{
		if (AstarPath.active != null)
		{
			AstarPath.active.UpdateGraphs(graphUpdate);
		}
	}

	public void RescanNavigationGraph()
	{
		if (AstarPath.active != null)
		{
			AstarPath.active.Scan();
		}
	}
}
