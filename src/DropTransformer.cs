/*
 * Animates a transform to its drop target on an accelerating curve and, when useParticles is set,
 * plays a pooled dust effect where it lands. The dust is requested as the animation starts and
 * played by whichever happens last, the landing or the arrival of the async load.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class DropTransformer : TransformInterpolator {

	public bool useParticles{ get; set; }

	private ParticleSystem _particles;
	private bool _landed;
	private float _bounceDuration = 0.3f;

	public DropTransformer( Transform transform ) : base( transform, new AccelerateInterpolator( 1.5f ), 0.2f ) {
	}

	protected override void OnTransformationStart() {
		if( useParticles ) {
			// Dust loads asynchronously at start; it plays at landing, or on arrival if it comes later.
			_particles = null;
			_landed = false;
			ObjectPool.GetObjectAsync<GameObject>( Prefabs.DROP_DUST, o => {
				_particles = o.GetComponent<ParticleSystem>();
				if( _landed ) {
					PlayDust();
				}
			});
		}
	}

	protected override void OnTransformationEnd() {
		base.OnTransformationEnd();

		if( useParticles ) {
			_landed = true;
			if( _particles != null ) {
				PlayDust();
			}
		}
	}

	private void PlayDust() {
		_particles.transform.position = _transform.position;
		_particles.Play();

		// Returns the dust to the pool once the effect's duration plus the particle lifetime has
		// passed.
		ObjectPool.Dispose( _particles.gameObject, _particles.duration + _particles.startLifetime );
	}

	private float Bounce( float fraction ) {
		return Mathf.Sin( 2 * Mathf.PI * fraction ) / 2;
	}
}
