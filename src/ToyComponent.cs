/*
 * Behaviour on a spawned toy object. It caches the rigidbody and layer data, plays a hit sound on
 * hard impacts, and emits a toy sound that animals react to when the toy strikes ground or
 * buildings. Each collision is forwarded to the play controller through onCollisionEvent.
 */
using UnityEngine;

public class ToyComponent : Handler {
    /// <summary>
    /// ToyController.StartPlay sets this handler. It is cleared on destroy, so the component keeps
    /// no reference to the controller afterwards.
    /// </summary>
    public System.Action<ToyComponent, Collision> onCollisionEvent;
    private Rigidbody _rigidbody;
    protected int _animalsLayer;
    protected int _impactMask;

    [SerializeField] private string _hitSoundKey = "toyHit";

    protected virtual void Awake() {
        _rigidbody = GetComponent<Rigidbody>();
        _animalsLayer = LayerMask.NameToLayer("Animals");
        // The mask holds the Ground and Buildings layers and is used only for the animal-aware
        // impact sound.
        _impactMask = LayerMask.GetMask("Ground", "Buildings");
    }

    public Toy toy { get; set; }
    public ToyController toyController { get; set; }
    public Rigidbody rigidbody => _rigidbody;

    protected virtual void OnCollisionEnter(Collision collision) {
        // The hit sound plays only when the collision energy exceeds the default impact threshold.
        if(Utils.Energy(collision) > Values.DEFAULT_HIT_SOUND_IMPACT_ENERGY) {
            SoundManager.instance.Play(GetHitSoundKey(), gameObject);
        }
        if(Utils.MatchesLayerMask(collision.gameObject, _impactMask)) {
            new ToySound().Trigger(gameObject);
        }
        if(onCollisionEvent != null) {
            onCollisionEvent(this, collision);
        }
    }

    public virtual void OnPlayFinished() {

    }

    protected virtual string GetHitSoundKey() {
        return _hitSoundKey;
    }

    private void OnDestroy() {
        onCollisionEvent = null;
    }
}
