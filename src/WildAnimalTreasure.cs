/*
 * A pooled treasure casket that stays kinematic until Drop releases it, and opens on its first
 * landing. OnEnable resets it to the closed, uncollected, kinematic state each time it is enabled.
 * On the first qualifying collision it shows the open casket, plays dust and a sound, and raises
 * BIRD_TREASURE_COLLECTED. It then collects the reward given to SetReward and disposes itself
 * through ObjectPool after half a second.
 */
using UnityEngine;

public class WildAnimalTreasure : MonoBehaviour {

    private GameObject _casketClosed;
    private GameObject _casketOpened;

    private Reward _reward;

    private bool _collected;

    private Rigidbody _rigidbody;
    private Collider _itemCollider;

    private int _animalLayer;

    private void Awake() {
        _casketClosed = transform.Find("CasketClosed").gameObject;
        _casketOpened = transform.Find("CasketOpened").gameObject;

        _animalLayer = LayerMask.NameToLayer("Animals");

        _itemCollider = GetComponent<Collider>();
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void  OnEnable() {
        _collected = false;
        _itemCollider.enabled = true;
        _rigidbody.isKinematic = true;

        _rigidbody.interpolation = RigidbodyInterpolation.None;

        _casketClosed.SetActive(true);
        _casketOpened.SetActive(false);        
    }

    private void OnCollisionEnter(Collision collision) {
        if (collision.collider.gameObject.layer == _animalLayer) { // we don't react to animal
            // our parrot may be kinematic
            return;
        }

        // Collisions while kinematic, before Drop, are ignored; _collected keeps a second bounce
        // from collecting again.
        if (!_collected) {
            if (!_rigidbody.isKinematic) {
                _collected = true;

                Invoke("DestroyItem", 0.5f);
                ObjectPool.GetObjectAsync(Prefabs.DROP_DUST, (GameObject o) => {
                    ParticleSystem ps = o.GetComponent<ParticleSystem>();
                    ps.transform.position = transform.position;
                    ps.Play();

                    ObjectPool.Dispose(o, 3);
                });

                new RegularImpactSound(3f).Trigger(gameObject);

                _casketClosed.SetActive(false);
                _casketOpened.SetActive(true);

                Events.Trigger(GameEvent.Type.BIRD_TREASURE_COLLECTED, this);
                // Only the first reward item is logged to analytics, and only when one exists.
                if (_reward!=null && _reward.items.Count>0) MyGameAnalytics.LogResourceGet(_reward.items[0], MyGameAnalytics.RESOURCE_FLOW_WAY.BirdTreasure);
                _reward.Collect(transform.position, soundKey: "claimReward");
            }
        }
    }

    private void DestroyItem() {
        // The collider goes off first so no further collision reaches the casket while it is
        // disposed.
        _itemCollider.enabled = false;
        ObjectPool.Dispose(gameObject, 1);
    }

    public void Drop() {
        _rigidbody.isKinematic = false;
        _rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

        // Detaches while keeping its world position, so it falls from its current spot.
        transform.SetParent(null, true);
    }

    public void SetReward(Reward reward) { 
        _reward = reward;
    }

    public Reward reward { get { return _reward; } }
}
