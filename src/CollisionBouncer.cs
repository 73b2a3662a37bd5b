/*
 * A pooled wrapper body for a falling product, whose first child holds the visual model. SetModel
 * moves the body onto the model and parents the model under that child. OnFreeFall turns off
 * isKinematic and pushes the body along its current velocity. Dispose returns the body and the
 * model to ObjectPool. Landing on the Ground layer with relativeVelocity.y above
 * _minFallingBounceVelocity plays Bounce and the productHit sound.
 */
using UnityEngine;

public class CollisionBouncer : MonoBehaviour
{
    int _groundLayer;

    Rigidbody _rigidbody;
    Animator _animator;
    Collider _collider;
    Transform _model;

    [SerializeField]
    float _minFallingBounceVelocity = 1;

    void Awake()
    {
        _groundLayer = LayerMask.NameToLayer("Ground");

        _animator = GetComponentInChildren<Animator>();
        _rigidbody = GetComponent<Rigidbody>();
        // Interpolation smooths the drawn position between physics steps while MovePosition drives
        // the body.
        _rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        _collider = GetComponent<Collider>();
        _model = transform.GetChild(0);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == _groundLayer && _animator != null)
        {
            if (collision.relativeVelocity.y > _minFallingBounceVelocity)
            {
                _animator.Play("Bounce");

                SoundManager.instance.PlayAndDispose("productHit", gameObject);  
            }
        }
    }

    public Rigidbody rigidbody
    {
        get
        {
            return _rigidbody;
        }
    }

    public void MoveToPosition(Vector3 position)
    {
        _rigidbody.MovePosition(position);
    }

    public void OnFreeFall()
    {
        _rigidbody.isKinematic = false;
        _rigidbody.AddForce(_rigidbody.velocity * 10f * Utils.rigidbodyForceFactor);
    }

    public void SetModel(Transform model)
    {
        transform.position = model.position;
        model.SetParent(_model);
        _collider.enabled = true;
    }

    public void Dispose()
    {
        _collider.enabled = false;

        ObjectPool.Dispose(gameObject);
        
        // Only the first child of the model holder goes back to the pool, the slot where SetModel
        // parents the model.
        if (_model.childCount > 0)
        {
            ObjectPool.Dispose(_model.GetChild(0).gameObject);
        }
    }
}
