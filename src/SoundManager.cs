using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the keyed sounds of the AudioLibrary on audio sources, with per-layer volumes, muting
/// and music. It survives scene loads; a second instance removes itself.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum Layer
    {
        BACKGROUND,
        FOREGROUND
    }

    /// <summary>
    /// Only controls the warning for unknown sound keys.
    /// </summary>
    public static readonly bool DEBUG = false;

    private const string MUSIC = "music";
    private const string CLICK = "click";
    private const string FAIL = "actionFail";
    private const string NOTIFICATION = "notification";

    public static SoundManager instance { get; private set; }

    private AudioLibrary _library;
    private AudioSource _music;
    private bool _muted;
    private readonly Dictionary<Layer, float> _layerVolumes = new Dictionary<Layer, float> {
        { Layer.BACKGROUND, 1f }, { Layer.FOREGROUND, 1f }
    };
    private readonly Dictionary<Layer, List<AudioSource>> _layerSources = new Dictionary<Layer, List<AudioSource>> {
        { Layer.BACKGROUND, new List<AudioSource>() }, { Layer.FOREGROUND, new List<AudioSource>() }
    };
    // Every source a sound was played on, with its layer and the sound's own volume.
    private readonly Dictionary<AudioSource, Layer> _sourceLayers = new Dictionary<AudioSource, Layer>();
    /// <summary>
    /// Each source's own randomized volume, kept so that a layer change rescales it without rolling
    /// it again.
    /// </summary>
    private readonly Dictionary<AudioSource, float> _soundVolumes = new Dictionary<AudioSource, float>();
    /// <summary>
    /// At most one fade runs per layer.
    /// </summary>
    private readonly Dictionary<Layer, Coroutine> _fades = new Dictionary<Layer, Coroutine>();

    void Awake()
    {
        // A duplicate destroys its whole GameObject, including any other components on it.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        _library = gameObject.GetOrAddComponent<AudioLibrary>();
    }

    void OnDestroy()
    {
        // Only the live instance clears the static, so destroying a duplicate leaves it in place.
        if (instance == this) instance = null;
    }

    public AudioSource Play(string key)
    {
        return Play(key, Layer.BACKGROUND);
    }

    public AudioSource Play(string key, Layer layer, bool loop = false)
    {
        // An idle pooled source is used, so overlapping sounds do not cut each other off.
        return Play(key, GetFreeSource(layer), loop, false, layer, false);
    }

    public AudioSource Play(string key, GameObject target, bool loop = false, bool oneShot = false)
    {
        // A null target falls back to the background pool.
        if (target == null) return Play(key);
        // All sounds on the target share its first AudioSource; a sound that is not one-shot
        // replaces whatever it plays.
        return Play(key, target.GetOrAddComponent<AudioSource>(), loop, oneShot);
    }

    /// <summary>
    /// A one-shot sound does not interrupt what the source is already playing.
    /// </summary>
    public AudioSource Play(string key, AudioSource source, bool loop = false, bool oneShot = false)
    {
        // Sources supplied from outside are counted in the background layer.
        return Play(key, source, loop, oneShot, Layer.BACKGROUND, false);
    }

    /// <summary>
    /// For objects that are about to go away: the sound is played on the manager's own sources.
    /// </summary>
    public void PlayAndDispose(string key, GameObject target)
    {
        // target is ignored; the sound plays on the manager's pool, so it outlives the object.
        Play(key);
    }

    public void PlayClick()
    {
        Play(CLICK);
    }

    public void PlayFail()
    {
        Play(FAIL);
    }

    public void PlayNotification()
    {
        Play(NOTIFICATION);
    }

    /// <summary>
    /// Starts the music if it is enabled; restart plays it from the start even when it is
    /// already playing.
    /// </summary>
    public void PlayMusic(bool restart = false)
    {
        if (_music == null) {
            _music = gameObject.AddComponent<AudioSource>();
        }
        // Without restart, a call while the music plays does nothing. The music source is outside
        // the layer pools, so GetFreeSource never hands it out.
        if (_music.isPlaying && !restart) return;
        Play(MUSIC, _music, true, false, Layer.BACKGROUND, true);
    }

    public void StopMusic()
    {
        // Stop accepts null, which is the case before the music has first played.
        Stop(_music);
    }

    public void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (AudioSource source in target.GetComponents<AudioSource>()) {
            Stop(source);
        }
    }

    public void Stop(AudioSource source)
    {
        if (source != null) source.Stop();
    }

    public void Stop(Layer layer)
    {
        // Only sources that last played a sound on this layer are stopped.
        foreach (AudioSource source in SourcesOf(layer)) {
            Stop(source);
        }
    }

    /// <summary>
    /// Stops every sound; the music keeps playing.
    /// </summary>
    public void StopSounds()
    {
        foreach (AudioSource source in new List<AudioSource>(_sourceLayers.Keys)) {
            // Destroyed sources compare equal to null and Stop skips them.
            if (source != _music) Stop(source);
        }
    }

    public void SetMute(bool muted)
    {
        // Only new sounds are held back; sounds already playing continue.
        _muted = muted;
    }

    /// <summary>
    /// Sets the volume of a layer, reaching it over fadeTime seconds.
    /// </summary>
    public void SetVolume(float volume, Layer layer, float fadeTime)
    {
        Coroutine fade;
        // A new call cancels the running fade; the next fade starts from the volume it left
        // behind.
        if (_fades.TryGetValue(layer, out fade) && fade != null) {
            StopCoroutine(fade);
        }
        _fades[layer] = null;
        // A zero or negative fade time applies the volume at once.
        if (fadeTime <= 0) {
            ApplyLayerVolume(layer, volume);
        } else {
            _fades[layer] = StartCoroutine(Fade(layer, volume, fadeTime));
        }
    }

    public SoundData GetSoundData(string key)
    {
        return _library != null ? _library.GetSoundData(key) : null;
    }

    public bool ContainsKey(string key)
    {
        return _library != null && _library.ContainsKey(key);
    }

    public void ReloadLibrary()
    {
        if (_library != null) _library.ReloadSounds();
    }

    private AudioSource Play(string key, AudioSource source, bool loop, bool oneShot, Layer layer, bool music)
    {
        // A null source gives null; an unknown key returns the source without touching it.
        if (source == null) return null;
        SoundData data = GetSoundData(key);
        if (data == null) {
            if (DEBUG) Debug.LogWarningFormat("Unknown sound: {0}", key);
            return source;
        }
        // A busy source is left as it is, including its recorded layer.
        if (oneShot && source.isPlaying) return source;

        // A source belongs to the layer of the last sound played on it.
        _sourceLayers[source] = layer;
        _soundVolumes[source] = data.randomVolume;
        // For example, a sound volume of 0.8 on a layer at 0.5 gives 0.4.
        source.volume = _soundVolumes[source] * _layerVolumes[layer];
        source.pitch = Random.Range(data.pitchMin, data.pitchMax);
        source.loop = loop;
        // The source is set up even when muted or disabled, so the volume bookkeeping stays
        // current; it just does not start.
        if (!_muted && (music ? IsMusicEnabled() : IsSoundEnabled())) {
            source.Play();
        }
        return source;
    }

    private static bool IsSoundEnabled()
    {
        // With no GameController or settings yet, sound counts as enabled, so early sounds still
        // play.
        return GameController.instance == null || GameController.settings == null || GameController.settings.soundEnabled;
    }

    private static bool IsMusicEnabled()
    {
        return GameController.instance == null || GameController.settings == null || GameController.settings.musicEnabled;
    }

    // A source of the layer that is not playing, or a new one.
    private AudioSource GetFreeSource(Layer layer)
    {
        List<AudioSource> sources = _layerSources[layer];
        // Destroyed sources are dropped before reuse.
        sources.RemoveAll(s => s == null);
        foreach (AudioSource source in sources) {
            if (!source.isPlaying) return source;
        }
        // The pool grows by one for every sound that overlaps all the others and never shrinks.
        AudioSource added = gameObject.AddComponent<AudioSource>();
        sources.Add(added);
        return added;
    }

    private List<AudioSource> SourcesOf(Layer layer)
    {
        List<AudioSource> result = new List<AudioSource>();
        foreach (KeyValuePair<AudioSource, Layer> pair in _sourceLayers) {
            // Destroyed sources are skipped, but their entries stay in the dictionaries.
            if (pair.Value == layer && pair.Key != null) result.Add(pair.Key);
        }
        return result;
    }

    private void ApplyLayerVolume(Layer layer, float volume)
    {
        _layerVolumes[layer] = volume;
        foreach (AudioSource source in SourcesOf(layer)) {
            // Based on the sound's own volume, so changes do not compound: 0.8 at layer 0.5 gives
            // 0.4, and back at layer 1 it gives 0.8.
            source.volume = _soundVolumes[source] * volume;
        }
    }

    private IEnumerator Fade(Layer layer, float target, float time)
    {
        float start = _layerVolumes[layer];
        // Scaled time, so a fade does not progress while Time.timeScale is 0.
        for (float t = 0; t < time; t += Time.deltaTime) {
            ApplyLayerVolume(layer, Mathf.Lerp(start, target, t / time));
            yield return null;
        }
        // The fade ends exactly on the target, whatever the last frame step was.
        ApplyLayerVolume(layer, target);
        // Cleared so that SetVolume does not try to stop a fade that has already finished.
        _fades[layer] = null;
    }
}
