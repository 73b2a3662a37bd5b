/*
 * Plays the looping waterfall sound after the game loads and re-checks it on every sound-state
 * event. With sound on, it plays and switches the source to linear rolloff once the source is
 * playing. With sound off, it stops the source.
 */
using UnityEngine;

public class Waterfall : LazyMonoBehaviour {

    private AudioSource _audioSource;

    protected override void OnGamePostLoad()
    {
        base.OnGamePostLoad();
        _audioSource = GetComponent<AudioSource>();
        // The lambda is registered again on each post-load call.
        Events.Register((ev) =>
        {
            RunSound();
        }, GameEvent.Type.SOUND_STATE_CHANGED);
        RunSound();
    }

    private void RunSound()
    {
        if (GameController.settings.soundEnabled)
        {
            SoundManager.instance.Play("waterfall", gameObject, true, false);
            RunWhen(() =>
            {
                _audioSource.rolloffMode = AudioRolloffMode.Linear;
            }, () =>
            {
                return _audioSource != null && _audioSource.isPlaying;
            });
        }
        else
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            SoundManager.instance.Stop(_audioSource);
        }
    }
}
