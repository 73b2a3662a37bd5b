/*
 * Frog that moves every 6 or 7 seconds at speed 2 over a range of 2. It ignores sounds and never
 * jumps. The first time it enters a Water-layer trigger after being enabled, it spawns a pooled
 * splash and sinks out of sight.
 */
using UnityEngine;

/// <summary>
/// A class for frogs.
/// </summary>
public class Frog : WildAnimal {

	/// <summary>
	/// Makes sure only one splash happens per enable.
	/// </summary>
	private bool _underWater;
	int _waterLayer;

	protected override void Awake() {
		_waterLayer = LayerMask.NameToLayer("Water");
		base.Awake();
	}

	public override float GetMovementInterval()	{
		// The integer range gives 6 or 7, never 8.
		return Random.Range(6,8);
	}

	protected override Pair<float, float> GetSoundInterval()
	{
		return new Pair<float, float>(10f, 5f);
	}

	public override float GetMovementSpeed() {
		return 2f;
	}

	public override int GetMovementRange() {
		return 2;
	}

	public override bool NeedsJump(Vector3 target)
	{
		// Frogs cant jump
		return false;
	}
        

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (collider.gameObject.layer == _waterLayer && !_underWater) {
			_underWater = true;
			SpawnWaterParticles(collider);
		}
	}

	public override void OnHearSound(Sound<Animal> sound) {
	}


	void SpawnWaterParticles(Collider collider) {
		ObjectPool.GetObjectAsync<GameObject>( Prefabs.WATER_SPLASH, ( o ) => {
			// Put on position first then...
			var position = this.transform.position;
			// The splash sits at the frog's x and z, on the top surface of the water collider.
			position.y = collider.bounds.max.y;
			o.transform.position = position;

			// ... update prefab
			var particleSystem = o.GetComponent< ParticleSystem >();
			Utils.SetEmissionRadius( particleSystem, 0.2f );
			particleSystem.Stop();
			// Stopping first, then emitting, gives one 20-particle burst on the parent and child
			// systems.
			particleSystem.Emit( 20 );
			particleSystem.transform.GetChild(0).GetComponent<ParticleSystem>().Emit( 20 );
			ObjectPool.Dispose( o, 3f );

			// And play splash sound
			SoundManager.instance.PlayAndDispose( "waterSplash", o ); 

			// Sinking starts only once the pooled splash has arrived.
			Hide();
		} );	
	}

	void Hide(){
		movement.StopMoving();
		// A target of y = -3 pulls the frog under the surface before the pool takes it back.
		movement.MoveToTarget(new Vector3(transform.position.x, -3f, transform.position.z), false);
		ObjectPool.Dispose( gameObject, 3f );
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Reset so a frog reused from the pool can splash again.
		_underWater = false;
	}

}
