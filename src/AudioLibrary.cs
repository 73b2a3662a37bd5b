/*
 * Loads sound definitions from a CSV through a LibraryReader added at startup and keeps them in a
 * dictionary keyed by id for lookups. When a load finishes, it swaps in the new table and notifies
 * subscribers. It then queues the entry sound until the object pool is ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioLibrary : Handler
{
    [SerializeField]
    private bool _streamingAssetsSounds = true;
    [SerializeField]
    private string _csvPath = "Audio/SoundsData.csv";

    private Dictionary<string, SoundData> _sounds;
    public Action OnSoundsReloaded;

    private LibraryReader _reader;

    protected void Awake()
    {
        // The reader is added as a component on this GameObject because it does its loading in a
        // coroutine.
        _reader = gameObject.AddComponent<LibraryReader>();
        ReloadSounds();
    }

    public void ReloadSounds()
    {
        if (_streamingAssetsSounds)
        {
            if (Utils.DEBUG_MODE) Debug.Log("===== LOADING SOUNDS");

            _reader.Load(_csvPath, UpdateSounds);
        }
    }

    public void UpdateSounds(Dictionary<string, SoundData> data)
    {
        // The whole table is replaced, so ids missing from the new file stop resolving.
        _sounds = data;
        if (OnSoundsReloaded != null) { OnSoundsReloaded(); }
        RunWhen(() =>
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install also plays the
            // entry sound.
            if (PlayerPrefs.GetInt("music") == 0 || PlayerPrefs.GetInt("music") == 1)
                SoundManager.instance.Play("enterGame", SoundManager.Layer.FOREGROUND);
        }, ()=> { return ObjectPool.isInitialized; });
        if (Utils.DEBUG_MODE) Debug.Log("===== FINISHED LOADING SOUNDS");
    }

    public SoundData GetSoundData(string key)
    {
        if (ContainsKey(key))
            return _sounds[key];
        return null;
    }

    public bool ContainsKey(string key)
    {
        // The table is null before the first load completes, or when streaming loading is off;
        // then every key reports missing and GetSoundData returns null.
        return _sounds != null && _sounds.ContainsKey(key);
    }

    private void PlaySound(string name)
    {
        SoundManager.instance.Play(name);
    }
}
