using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Falls to the target in 0.2 s, speeding up, with optional dust at landing.
/// </summary>
public class DropTransformer : TransformInterpolator {

	public bool useParticles{ get; set; }

	private ParticleSystem _particles;
	private float _bounceDuration = 0.3f;

	public DropTransformer( Transform transform ) : base( transform, new AccelerateInterpolator( 1.5f ), 0.2f ) {
	}

	protected override void OnTransformationStart() {
		if( useParticles ) {
			// Dust loads asynchronously at start, so it is ready by the landing 0.2 s later.
			ObjectPool.GetObjectAsync<GameObject>( Prefabs.DROP_DUST, o => {
				_particles = o.GetComponent<ParticleSystem>();
			});
		}
	}

	protected override void OnTransformationEnd() {
		base.OnTransformationEnd();

		if( useParticles ) {
			_particles.transform.position = _transform.position;
			_particles.Play();

			// The dust returns to the pool once emission and particle lifetime have both passed.
			ObjectPool.Dispose( _particles.gameObject, _particles.duration + _particles.startLifetime );
		}
	}

	private float Bounce( float fraction ) {
		return Mathf.Sin( 2 * Mathf.PI * fraction ) / 2;
	}
}
