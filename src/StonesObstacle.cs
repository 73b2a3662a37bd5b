/*
 * Removes stone obstacles with an explosion. An explosive is fetched from the pool and shown, and
 * 2 seconds later Kaboom hides the stones, throws pieces, plays the explosion and shakes the
 * camera. Removal ends 2 seconds after that. Pieces are fetched ahead of time into _pieces, and
 * SpawnStone takes them from the end.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class StonesObstacle : Obstacle {
	private GameObject _explosive;
	private List<GameObject> _pieces;

	protected override void OnInstanceCreated() {
		base.OnInstanceCreated();
		// The base OnInstanceCreated may destroy this component when it lies out of bounds.
		if(!Utils.IsDestroyed(this)) {
			GetComponentInChildren<MeshRenderer>().enabled = true;
		}
	}

	public override void DestroyAnimation() {
		AddDynamite();
	}

	private void AddDynamite() {
		ObjectPool.GetObjectAsync<GameObject>(GetExplosivePrefab(), d => {
			d.transform.localPosition = new Vector3(transform.position.x + 1, 0, transform.position.z - 1);
			_explosive = d;
			d.GetComponentInChildren<Animator>().Play("ShowUp");
			SoundManager.instance.PlayAndDispose("dynamiteFuse", d);
			ObjectPool.Preload<GameObject>(null, Prefabs.OBJECT_STONE1);
			Invoke(Kaboom, 2);
		});
		// Five pieces are fetched per reward point, for example 15 for a reward of 3.
		int len = 5 * GetResource().count;
		_pieces = new List<GameObject>(len);
		for(int i = 0; i < len; i++) {
			ObjectPool.GetObjectAsync<GameObject>(Prefabs.OBJECT_STONE1, go => {
				_pieces.Add(go);
				go.gameObject.SetActive(false);
			});
		}
	}
	
	protected abstract string GetExplosivePrefab();
	protected abstract string GetExplosionPrefab();

    private float _force = 2500;
	private void Kaboom() {
		SoundManager.instance.PlayAndDispose("explode", gameObject);
		new BoomSound().Trigger(transform.position);
		GetComponentInChildren<MeshRenderer>().enabled = false;
		ObjectPool.Dispose(_explosive, 0);
		// At most 15 pieces are thrown: a reward of 3 throws 3, and a reward of 20 throws 15.
		int size = Mathf.Min(GetResource().count, 15);
		for(int i = 0; i < size; i++) {
			SpawnStone();
        }
		
		ObjectPool.GetObjectAsync<GameObject>(GetExplosionPrefab(), o => {
			o.transform.position = transform.position;
			o.GetComponent<ParticleSystem>().Play();
			ObjectPool.Dispose(o, 2);
		});
		CameraController.instance.Shake();
		Invoke(OnDestroyAnimationEnd, 2);
	}
	
	private void SpawnStone() {
		GameObject stone = _pieces.RemoveAndGet(_pieces.Count - 1);
		stone.gameObject.SetActive(true);
		Collider currentCollider = stone.GetComponent<Collider>();
		currentCollider.enabled = true;
		stone.transform.localPosition = new Vector3(transform.position.x + Random.Range(-1f, 1f), transform.position.y + 0.2f, transform.position.z + Random.Range(-1f, 1f));
		stone.transform.localRotation = Quaternion.Euler(Random.Range(0f, 180f), Random.Range(0f, 180f), Random.Range(0f, 180f));

		// The sideways impulse lies in -2500..2500 and the upward impulse in 3000..6000, before
		// Utils.rigidbodyForceFactor scales it.
		Vector3 impulse = new Vector3(Random.Range(-_force, _force), Random.Range(_force * 1.2f, _force * 2.4f), Random.Range(-_force, _force));
		
		stone.GetComponentInChildren<Rigidbody>().AddForce(impulse * Utils.rigidbodyForceFactor);

		// The piece's collider turns off after 3 seconds, and the piece returns to the pool after
		// 4.
		GameController.instance.Invoke(()=> { currentCollider.enabled = false; }, 3);

		ObjectPool.Dispose(stone.gameObject, 4);
	}
}
