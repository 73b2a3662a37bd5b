using System;
using UnityEngine;

/// <summary>
/// One CSV row of sound settings; numeric columns are parsed at construction.
/// </summary>
public class SoundData
{
    public event Action<SoundData> AudioClipUpdated;

    private string _id;
    private string _filePath;
    private float _pitchMin;
    private float _pitchMax;
    private float _volumeMin;
    private float _volumeMax;
    private float _distanceMin;
    private float _distanceMax;
    private int _variants;

    public string id { get { return _id; } }
    public string filePath { get { return _filePath; } }
    public float pitchMin { get { return _pitchMin; } }
    public float pitchMax { get { return _pitchMax; } }
    public float volumeMin { get { return _volumeMin; } }
    public float volumeMax { get { return _volumeMax; } }
    public float distanceMin { get { return _distanceMin; } }
    public float distanceMax { get { return _distanceMax; } }
    public int variants { get { return _variants; } }
    /// <summary>
    /// New random value on every read, between volumeMin and volumeMax.
    /// </summary>
    public float randomVolume { get { return UnityEngine.Random.Range(volumeMin, volumeMax); } }

    public SoundData(string id, string filePath, string pitchMin, string pitchMax, string volumeMin, string volumeMax, string distanceMin, string distanceMax, string variants)
    {
        this._id = id;
        this._filePath = filePath;

        // Parsing uses the current culture, so a decimal comma locale would misread "0.5"; bad
        // text throws and that row is skipped by the reader.
        this._pitchMin = (float)Convert.ToDouble(pitchMin);
        this._pitchMax = (float)Convert.ToDouble(pitchMax);
        this._volumeMin = (float)Convert.ToDouble(volumeMin);
        this._volumeMax = (float)Convert.ToDouble(volumeMax);
        this._distanceMin = (float)Convert.ToDouble(distanceMin);
        this._distanceMax = (float)Convert.ToDouble(distanceMax);
        this._variants = Convert.ToInt32(variants);
    }

}
