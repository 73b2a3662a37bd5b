/*
 * Hands out a container's children by index, filling gaps with pooled prefab instances loaded
 * either asynchronously or at once; RemoveUnused then pools every child past the last requested
 * index.
 */
using UnityEngine;

public class PrefabInstanceCreator {

	private string _prefabName;
	private Transform _container;
	private int _lastIndex = -1;

	public bool isAsync { get; set; }

	public PrefabInstanceCreator(Transform container, string prefab, bool async = true) {
		_prefabName = prefab;
		_container = container;
		isAsync = async;
	}

	public void GetInstance(int index, System.Action<Transform> callback) {
		_lastIndex = index;
		// Indexes below the child count reuse that child, and others get a new instance parented
		// to the container and activated.
		if(index < _container.childCount) {
			callback(_container.GetChild(index));
		} else {
			var init = new System.Action<GameObject>(o => {
				o.transform.SetParent(_container, false);
				o.gameObject.SetActive(true);
				callback(o.transform);
			});

			if(isAsync) {
				ObjectPool.GetObjectAsync<GameObject>(_prefabName, init);
			} else {
				var o = ObjectPool.GetObject<GameObject>(_prefabName);
				init(o);
			}
		}
	}

	public void RemoveUnused() {
		// For example, 5 children and last index 2 dispose children 4 and then 3.
		for(int i = _container.childCount - 1; i > _lastIndex; i--) {
			ObjectPool.Dispose(_container.GetChild(i).gameObject);
		}
	}
}
