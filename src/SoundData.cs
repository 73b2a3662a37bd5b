/*
 * Holds one sound's settings parsed from a CSV row: id, clip path, pitch, volume and distance
 * ranges, and a variant count. The numbers are converted once in the constructor and exposed
 * read-only.
 */
using System;
using System.Globalization;
using UnityEngine;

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
    /// Each read picks a new value, so store it if the same volume must be used twice; with
    /// volumeMin 0.5 and volumeMax 0.8 every result lies between 0.5 and 0.8.
    /// </summary>
    public float randomVolume { get { return UnityEngine.Random.Range(volumeMin, volumeMax); } }

    public SoundData(string id, string filePath, string pitchMin, string pitchMax, string volumeMin, string volumeMax, string distanceMin, string distanceMax, string variants)
    {
        this._id = id;
        this._filePath = filePath;

        // Parsing uses the invariant culture, so "0.5" reads the same in every locale; bad
        // text throws and that row is skipped by the reader.
        this._pitchMin = (float)Convert.ToDouble(pitchMin, CultureInfo.InvariantCulture);
        this._pitchMax = (float)Convert.ToDouble(pitchMax, CultureInfo.InvariantCulture);
        this._volumeMin = (float)Convert.ToDouble(volumeMin, CultureInfo.InvariantCulture);
        this._volumeMax = (float)Convert.ToDouble(volumeMax, CultureInfo.InvariantCulture);
        this._distanceMin = (float)Convert.ToDouble(distanceMin, CultureInfo.InvariantCulture);
        this._distanceMax = (float)Convert.ToDouble(distanceMax, CultureInfo.InvariantCulture);
        // The variant count is parsed as an integer, so text such as "2.0" throws and the row is
        // dropped like other bad numbers.
        this._variants = Convert.ToInt32(variants);
    }

}
