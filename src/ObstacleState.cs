/*
 * Saved record for one obstacle, keyed by its spawn position. It remembers the type index, parent
 * and configuration, and holds the live instance while one exists. ReadState rebuilds or removes
 * the instance from saved data, and OnGameStateLoaded respawns obstacles that had no saved record.
 * WriteState stores a present flag, then a type byte and the position.
 */
using System;
using UnityEngine;

public class ObstacleState : SerializableObject {
	/// <summary>
	/// Reads and discards one record in the same layout as ReadState, so a saved entry can be
	/// skipped.
	/// </summary>
	public class DummyReader : SerializableObject {
        public void ReadState(StateReader reader) {
			bool present = reader.Read<bool>();
			if(present) {
				reader.Read<byte>();
				reader.Read<Vector3>();
			}
        }
        public void WriteState(ES2Writer writer) {}
    }

	private readonly Vector3 _id;
	private object _configuration;
	private Obstacle _instance;

	private int _typeIndex;
	private Transform _parent;
	private bool _removed = false;

	/// <summary>
	/// Set by ReadState and cleared by Reset. It tells OnGameStateLoaded whether saved data has
	/// already decided this obstacle.
	/// </summary>
	private bool _stateRead = false;

	public ObstacleState(Vector3 id) {
		_id = id;
	}

	public void OnGameStateLoaded() {
		if(!_stateRead && isDestroyed) {
			SetPresent();
		}
	}

	public void SetPresent(Obstacle obstacle, bool removed) {
		_instance = obstacle;
		// The type must appear in Obstacle.TYPES, because this index is what WriteState saves.
		_typeIndex = Array.IndexOf(Obstacle.TYPES, obstacle.GetType());
		_parent = obstacle.transform.parent;
		_configuration = obstacle.GetConfiguration();
		_removed = removed;
		if(_removed) {
			SetDestroyed(true);
		}
	}

	public void SetPresent() {
		if(_instance == null && !_removed) {
			Type type = Obstacle.TYPES[_typeIndex];
			_instance = ObjectPool.GetObject<GameObject>(Prefabs.GetObstacle(type)).GetComponent<Obstacle>();
			_instance.transform.SetParent(_parent, false);
			_instance.transform.position = _id;
			_instance.OnRestoreConfiguration(_configuration);
		}
	}

	/// <summary>
	/// With dispose false only the reference is dropped; Obstacle uses this to detach itself during
	/// removal.
	/// </summary>
	public void SetDestroyed(bool dispose = true) {
		if(_instance != null) {
			if(dispose) {
				_instance.Dispose();
			}
		}
		_instance = null;
	}

	public bool isDestroyed {
		get { return _instance == null; }
	}

	public bool isRemoved {
		get { return _removed; }
	}
	
	public void ReadState(StateReader reader) {
		bool present = reader.Read<bool>();
		if(present) {
			Type type = Obstacle.TYPES[reader.Read<byte>()];
			Vector3 position = reader.Read<Vector3>();
			// A mismatch is only logged, and the instance is still placed at _id.
			if(_id != position) {
				Debug.LogWarningFormat("Obstacle id {0} is not equal to its position {1}", _id, position);
			}
			if(_removed) {
				SetDestroyed(true);
			} else {
				if(_instance == null) {
					_instance = ObjectPool.GetObject<GameObject>(Prefabs.GetObstacle(type)).GetComponent<Obstacle>();
				}
				_instance.transform.SetParent(_parent, false);
				_instance.transform.position = _id;
				_instance.OnRestoreConfiguration(_configuration);
			}
		} else {
			if(_instance != null) {
				_instance.OnRemoveConfiguration(_configuration);
			}
			SetDestroyed(true);
		}
		_stateRead = true;
	}

	public void WriteState(ES2Writer writer) {
		writer.Write(!isDestroyed);
		if(!isDestroyed) {
			writer.Write((byte) _typeIndex);
			writer.Write(_instance.transform.position);
		}
	}

	public void Reset() {
		SetDestroyed(true);
		_stateRead = false;
	}

	public Obstacle instance {
		get { return _instance; }
	}

	public bool interactable {
		get { return _instance != null && _instance.interactable; }
		set { if(_instance != null) _instance.interactable = value; }
	}

	public Vector3 id {
		get { return _id; }
	}
}
