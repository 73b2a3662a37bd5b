/*
 * A singleton for the river water. It gives the surface height at a point as a base level plus
 * ripples sampled from a noise texture that scrolls with time. When the river shader is
 * unsupported, it swaps to the fallback water object and turns the ripples off. It also plays
 * click splashes and sends them as impact sounds to nearby listeners.
 */
using UnityEngine;

public class WaterController : LazyMonoBehaviour {
    public static WaterController instance;

    [SerializeField]
    private Texture2D noise;

    [SerializeField]
    private float noiseScale = 200f;

    [SerializeField]
    private float waveHeight = 0.1f;

    [SerializeField]
    private float waterLevel = -0.25f;

    [SerializeField]
    private GameObject _water;

    [SerializeField]
    private GameObject _waterFallback;

    [SerializeField]
    private Shader _riverShader;

    [SerializeField]
    private Shader _riverShaderFallback;

    private bool _isWaterRippleSupported = true;
    public float waterLevelNoRipple { get { return waterLevel; } }

    protected override void Awake()
    {
        if(instance != null && instance != this)
        {
            // A duplicate destroys only this component, not its GameObject.
            DestroyImmediate(this);
            return;
        }
        instance = this;
        if (!IsShaderSupported())
        {
            EnableWaterFallback();
            // With ripples off, GetWaterLevel returns the flat waterLevel.
            _isWaterRippleSupported = false;
        }
        base.Awake();
    }

    private bool IsShaderSupported()
    {
        return _riverShader.isSupported;
    }

    private void EnableWaterFallback ()
    {
        _water.SetActive(false);
        _waterFallback.SetActive(true);
    }

    /// <summary>
    /// Used by <see cref="WaterHelper"/>
    /// </summary>
    public Shader GetRiverShader()
    {
        if (IsShaderSupported())
        {
            return _riverShader;
        }
        return _riverShaderFallback;
    }

    public float GetWaterLevel(Vector3 worldPosition)
    {
        return GetWaterLevel(worldPosition.x, worldPosition.z);
    }

    public float GetWaterLevel(float x, float z)
    {
        var ripple = _isWaterRippleSupported ? SampleNoise(x, z) : 0f;
        // The ripple runs from -0.5 to 0.5, so with a waveHeight of 0.1 the surface stays within
        // waterLevel ±0.05.
        return waterLevel + ripple * waveHeight;
    }

    public void SplashWater(Vector3 position)
    {
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.WATER_SPLASH, (GameObject o) =>
        {
            var splash = o.GetComponent<ParticleSystem>();
            position.y = GetWaterLevel(position) + 0.01f;
            splash.transform.position = position;
            Utils.SetEmissionRadius(splash, 0.2f);
            // Stopping the looping emitter leaves only the manual bursts: 25 drops, then 25 splash
            // particles from the child.
            splash.Stop();

            // Emit drops first
            splash.Emit(River.SPLASH_EMISSION / 2);

            // .. And wait them to fall into water to emit the splash!
            splash.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(River.SPLASH_EMISSION / 2);

            SoundManager.instance.PlayAndDispose("waterSplash", splash.gameObject);
            ObjectPool.Dispose(splash.gameObject, 2f);            
        });

        // The sound fires at once with a radius of 3, without waiting for the pooled effect.
        TriggerSound(position, 3f);
    }

    private void TriggerSound(Vector3 sourcePoint, float range)
    {
        float r = range;
        LayerMask l = LayerMask.GetMask("Underwater", "Animals");
        new GenericSound<WaterImpactListener>(r, l, (Sound<WaterImpactListener> sound, WaterImpactListener listener) =>
        {
            listener.OnImpactSound(sound);
        }).Trigger(sourcePoint);
    }

    private float SampleNoise(float worldX, float worldZ)
    {
        // The coordinate scrolls with time, is scaled, and its fractional part is mapped to -1..1
        // and then folded by Abs. For example, x 50 at time 0 with scale 200 gives 0.25, then
        // -0.5, then a UV of 0.5.
        float x = ((worldX + Time.timeSinceLevelLoad) / noiseScale) % 1f * 2f - 1f;
        float y = ((worldZ + Time.timeSinceLevelLoad) / noiseScale) % 1f * 2f - 1f;
        Color pixelColor = noise.GetPixelBilinear(Mathf.Abs(x), Mathf.Abs(y));
        float waterHeight = pixelColor.grayscale - 0.5f;
        return waterHeight;
    }
}
