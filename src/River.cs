/*
 * Tracks rigidbodies inside the river's trigger colliders, with one RigidbodyInfo per body.
 * OnTriggerEnter counts how many of a body's colliders are inside, and OnTriggerExit decrements
 * that count and removes the entry at zero. Update ticks each live entry and removes those whose
 * body is destroyed or inactive. Each entry owns a pooled splash effect, its sounds and the body's
 * drag, and restores the drag when destroyed. Strong motion sends water impact sounds to
 * listeners, and clicking the river splashes water.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class River : ClickableComponent {

    public static readonly int SPLASH_EMISSION = 50;
    private static readonly int SPLASH_EMISSION_MAX_SPEED = 8;
    private static readonly float WATER_LOOP_START = 0.2f;
    private static readonly float WATER_LOOP_END = 1.2f;
    /// <summary>
    /// Update sounds the splash on every frame in which the whole-second part of Time.time is
    /// divisible by this value.
    /// </summary>
    private static readonly int SOUND_TRIGGER_INTERVAL = 4;

    /// <summary>
    /// Keyed by rigidbody instance ID: there is one entry per body, however many of its colliders
    /// are inside.
    /// </summary>
    private Dictionary<int, RigidbodyInfo> _rigidbodies = new Dictionary<int, RigidbodyInfo>();
    /// <summary>
    /// Maps a collider GameObject's instance ID to its body's ID so that OnTriggerExit can find the
    /// entry.
    /// </summary>
    private Dictionary<int, int> _colliderToRigidbody = new Dictionary<int, int>();
    /// <summary>
    /// A reused buffer, because _rigidbodies cannot be changed while Update enumerates it.
    /// </summary>
    private List<int> _keysToRemove = new List<int>(5);
    private Collider[] _colliders;
    private LayerMask _ignoreMask;

    protected override void Awake()
    {
        base.Awake();
        _colliders = GetComponentsInChildren<Collider>();
        _ignoreMask = LayerMask.GetMask("Underwater");
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Underwater-layer colliders are skipped on both enter and exit, which keeps the trigger
        // counts balanced.
        if (collider.gameObject.MatchesLayerMask((int)_ignoreMask))
        {
            return;
        }
        Rigidbody rb = collider.GetComponentInParent<Rigidbody>();
        int rigidbodyId = rb.GetInstanceID();
        int colliderId = collider.gameObject.GetInstanceID();
        RigidbodyInfo info;
        if (_rigidbodies.ContainsKey(rigidbodyId))
        {
            info = _rigidbodies[rigidbodyId];
        }
        else
        {
            info = new RigidbodyInfo(rb, this);
            _rigidbodies[rigidbodyId] = info;
            // The first tick runs at once so the drag changes on entry. The splash loads
            // asynchronously, so the splash part waits until it arrives.
            info.Update();
        }
        // The entry lives until this count of the body's colliders inside falls back to zero.
        info.triggerCounter++;
        _colliderToRigidbody[colliderId] = rigidbodyId;
    }

    private void Update()
    {
        foreach (KeyValuePair<int, RigidbodyInfo> pair in _rigidbodies)
        {
            if (pair.Value.isAlive)
            {
                pair.Value.Update();
            }
            else
            {
                // Destroyed or deactivated bodies are collected here and removed after the loop.
                _keysToRemove.Add(pair.Key);
            }
        }
        for (int i = 0; i < _keysToRemove.Count; i++)
        {
            Remove(_keysToRemove[i]);
        }
        _keysToRemove.Clear();
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.MatchesLayerMask((int)_ignoreMask))
        {
            return;
        }
        int colliderId = collider.gameObject.GetInstanceID();
        if (!_colliderToRigidbody.ContainsKey(colliderId))
        {
            Debug.LogErrorFormat("Couldn't find tracked rigidbody for collider {0}", collider.name);
            return;
        }
        int rigidbodyId = _colliderToRigidbody[colliderId];
        // The entry may already be gone, because Update removed it when the body died.
        if (!_rigidbodies.ContainsKey(rigidbodyId))
        {
            return;
        }
        RigidbodyInfo info = _rigidbodies[rigidbodyId];
        info.triggerCounter--;
        if (info.triggerCounter == 0)
        {
            Remove(rigidbodyId);
            // Only this collider's mapping is dropped. Mappings for the body's other colliders
            // stay until a later enter overwrites them.
            _colliderToRigidbody.Remove(colliderId);
        }
    }

    private void Remove(int rigidbodyId)
    {
        // Expects the ID to be present, and the indexer throws otherwise. Both callers check this
        // first.
        RigidbodyInfo info = _rigidbodies[rigidbodyId];
        _rigidbodies.Remove(rigidbodyId);
        info.Destroy();
    }

    public override bool OnClick(PointerEventData eventData)
    {
        WaterController.instance.SplashWater(eventData.pointerCurrentRaycast.worldPosition);
        return true;
    }

    private void TriggerSound(Rigidbody source, float range)
    {
        float r = range;
        LayerMask l = LayerMask.GetMask("Underwater", "Animals");
        // Notifies each WaterImpactListener found on the Underwater and Animals layers within the
        // given radius around the body.
        new GenericSound<WaterImpactListener>(r, l, (Sound<WaterImpactListener> sound, WaterImpactListener listener) =>
        {
            listener.OnImpactSound(sound);
        }).Trigger(source.gameObject, source.position);
    }

    protected override bool ShouldPlayClickSound()
    {
        // Don't play any sounds (particle will do the job)
        return false;
    }

    /// <summary>
    /// The splash, sound and drag state of one body in the water. Update runs each frame while the
    /// body is tracked, and Destroy undoes its effects.
    /// </summary>
    private class RigidbodyInfo
    {

        public Rigidbody rigidBody;
        public ParticleSystem[] splash;
        public int triggerCounter { get; set; }
        /// <summary>
        /// Becomes false when the rigidbody is destroyed or its GameObject is inactive in the
        /// hierarchy.
        /// </summary>
        public bool isAlive { get { return rigidBody != null && rigidBody.gameObject.activeInHierarchy; } }

        private AudioSource _audioSource;
        private float _maxVolume;
        private Coroutine _audioLoop;
        private River _river;
        private int _vehicleLayer;
        private float _initialDrag;

        private float _splashStrength;
        private bool _destroyed;

        public RigidbodyInfo(Rigidbody rb, River river)
        {
            rigidBody = rb;
            _river = river;
            // Saved so that Destroy can restore the drag that Update overwrites.
            _initialDrag = rigidBody.drag;
            _vehicleLayer = LayerMask.NameToLayer("Vehicle");
            // The splash arrives asynchronously. The last argument gives the pool a check of
            // _destroyed, in case Destroy ran before the object arrived.
            ObjectPool.GetObjectAsync<GameObject>(Prefabs.WATER_SPLASH, (GameObject o) =>
            {
                splash = o.GetComponentsInChildren<ParticleSystem>();
                Bounds bounds = Utils.GetBounds(rigidBody.gameObject);
                // The emission radius is half of Utils.Diagonal of the body's x and z bounds
                // sizes.
                Utils.SetEmissionRadius(splash[0], Utils.Diagonal(bounds.size.x, bounds.size.z) / 2f);
                splash[0].Play();
                // Vehicles get a looping flounder sound whose volume follows the drag; every other
                // body gets a single splash sound.
                if (rb.gameObject.layer == _vehicleLayer)
                {
                    _audioSource = SoundManager.instance.Play("waterFlounder", splash[0].gameObject, false, false);
                    _maxVolume = SoundManager.instance.GetSoundData("waterFlounder").volumeMax;
                    _audioLoop = _river.StartCoroutine(LoopWaterSound(WATER_LOOP_START, WATER_LOOP_END));
                }
                else
                {
                    _audioSource = SoundManager.instance.Play("waterSplash", splash[0].gameObject, false, false);
                }
            }, o => !_destroyed);
        }

        public void Update()
        {
            float velocity = rigidBody.SqrVelocity();

            if (splash != null)
            {
                // Strength is the square root of energy over 1000: energy 4000 gives strength 2.
                float strength = (float)Mathf.Sqrt(rigidBody.Energy() / 1000f);
                if (strength > 1f)
                {
                    // Above strength 1, the sound fires on every frame of qualifying seconds, or
                    // on the first frame after strength rises past 1 from below.
                    if ((int)Time.time % SOUND_TRIGGER_INTERVAL == 0 || _splashStrength < 1f)
                    {
                        // The sound radius is the strength clamped to 3..10, so strength 2 gives 3
                        // and strength 15 gives 10.
                        _river.TriggerSound(rigidBody, Mathf.Clamp(strength, 3f, 10f));
                    }
                }
                _splashStrength = strength;
                splash[0].transform.position = GetClosestSurfacePoint(rigidBody.worldCenterOfMass);
                // Emission scales with strength, so strength 2 gives a rate of 100.
                SetEmission(SPLASH_EMISSION * _splashStrength, _splashStrength);
            }
            
            // Runs even before the splash arrives. A SqrVelocity of 9 gives a drag of 0.9.
            rigidBody.drag = 0.1f * velocity;
        }

        public Vector3 GetClosestSurfacePoint(Vector3 point)
        {
            if (WaterController.instance)
            {
                float level = WaterController.instance.GetWaterLevel(point);
                // Sits 0.01 above the sampled water height. Without a WaterController, the origin
                // is returned instead.
                point.y = level + 0.01f;
                return point;
            }
            return Vector3.zero;
        }

        private void SetEmission(float emission, float strength)
        {
            for (int i = 0; i < splash.Length; i++)
            {
                Utils.SetEmissionRate(splash[i], emission);
                // Particle start speed follows strength, clamped to 1..8.
                splash[i].startSpeed = Mathf.Clamp(strength, 1f, SPLASH_EMISSION_MAX_SPEED);
            }
        }

        /// <summary>
        /// Keeps the clip between from and to seconds, and each frame moves the volume 10% toward
        /// the smaller of the drag and the clip's maximum. Runs on the River until Destroy stops
        /// it.
        /// </summary>
        private IEnumerator LoopWaterSound(float from, float to)
        {
            while (true)
            {
                float time = _audioSource.time;
                if (time > to)
                {
                    _audioSource.time = from;
                }
                _audioSource.volume = Mathf.Lerp(_audioSource.volume, Mathf.Min(_maxVolume, rigidBody.drag), 0.1f);
                yield return null;
            }
        }

        public void Destroy()
        {
            if (splash != null)
            {
                for (int i = 0; i < splash.Length; i++)
                {
                    splash[i].Stop();
                }
                // The effect returns to the pool after two seconds so that particles already
                // emitted can finish.
                ObjectPool.Dispose(splash[0].gameObject, 2f);
            }
            if (_audioLoop != null)
            {
                _river.StopCoroutine(_audioLoop);
            }
            if (rigidBody != null)
            {
                rigidBody.drag = _initialDrag;
            }
            triggerCounter = 0;
            // Makes the pending asynchronous load see that this entry is gone.
            _destroyed = true;
        }
    }
}
