using UnityEngine;

/// <summary>
/// Sound hooks of the production buildings.
/// </summary>
public static class SoundsController
{
    private const string PRODUCTION_SOUND = "production";

    private static AudioSource _productionSource;

    public static void ProductionSound()
    {
        if (SoundManager.instance != null) {
            _productionSource = SoundManager.instance.Play(PRODUCTION_SOUND);
        }
    }

    /// <summary>
    /// Called when a production queue runs empty: the production sound stops.
    /// </summary>
    public static void StopProductionAnimations()
    {
        if (SoundManager.instance != null && _productionSource != null) {
            SoundManager.instance.Stop(_productionSource);
        }
        _productionSource = null;
    }
}
