/*
 * Wraps an ES2Reader for a saved state whose first int is the version it was written with. The
 * constructor consumes that int, so every later read starts at the state body. The version-aware
 * helpers skip or default fields by comparing that stored version with a threshold, and
 * isPreviousVersion compares it with the current build's version from Utils. Disposing disposes
 * the wrapped reader.
 */
using UnityEngine;
using System;

public class StateReader : IDisposable
{
    /// <summary>
    /// The empty default delegate lets OnBeforeStateRead invoke the event without a null check.
    /// </summary>
    public event Action<object> onBeforeStateRead = delegate { };

    /// <summary>
    /// The state versions that added each verification block at the end of a state.
    /// </summary>
    public enum VerificationMarker
    {
        WEATHER_CONTROLLER = 1200,
        PLAYER_VERIFIER = 1210,
        SIGNATURE_VERIFIER = 1220
    }

    private int _stateVersion;
    private int _currentVersion;
    private ES2Reader _reader;

	public StateReader(ES2Reader reader)
    {
        _stateVersion = reader.Read<int>();
        _currentVersion = Utils.GetCurrentStateVersion();
        _reader = reader;
    }

    public static StateReader Create(string identifier, ES2Settings settings)
    {
        return new StateReader(ES2Reader.Create(identifier, settings));
    }

    public static StateReader Create(byte[] data, ES2Settings settings)
    {
        // This changes the caller's settings object, setting its location to memory before the
        // reader is created.
        settings.saveLocation = ES2Settings.SaveLocation.Memory;
        return new StateReader(ES2Reader.Create(data, settings));
    }

    public void OnBeforeStateRead(object obj)
    {
        onBeforeStateRead(obj);
    }

    public void IgnoreAfterVersion<T>(int versionNumber)
    {
        IgnoreBetweenVersions<T>(0, versionNumber);
    }

    /// <summary>
    /// A value is read and discarded only when the state version lies in [versionAdded,
    /// versionRemoved): with 0 and 1100, a 1050 state drops one T, while a 1100 state reads
    /// nothing.
    /// </summary>
    public void IgnoreBetweenVersions<T>(int versionAdded, int versionRemoved)
    {
        if (_stateVersion < versionRemoved && _stateVersion >= versionAdded) {
            var consumed = _reader.Read<T>();
            Debug.LogFormat("Value consumed {0} from version {1}", consumed, _stateVersion);
        }
    }

    /// <summary>
    /// Below the threshold the stream does not advance: with a threshold of 1010, a 1005 state
    /// returns defaultValue and reads nothing.
    /// </summary>
    public T ReadAfterVersion<T>(int versionNumber, T defaultValue)
    {
        if (_stateVersion >= versionNumber)
        {
            return this.reader.Read<T>();
        }
        return defaultValue;
    }

    public T Read<T>()
    {
        return _reader.Read<T>();
    }

    public bool CanRead(int versionNumber)
    {
        return _stateVersion >= versionNumber;
    }

    public int version {
        get {
            return _stateVersion;
        }
    }

    public bool isPreviousVersion
    {
        get
        {
            // True for states written by an older build than the one running.
            return _stateVersion < _currentVersion;
        }
    }

    // Access to internal object. Supposed to be temporary
    public ES2Reader reader
    {
        get
        {
            return _reader;
        }
    }

    public void Dispose()
    {
        _reader.Dispose();
    }
}
