/*
 * Reads a sound CSV asynchronously, either through a streaming-assets URL or from Resources. It
 * splits the text into rows, builds SoundData entries keyed by id, and hands the dictionary to the
 * callback stored by Load. Rows that fail are logged and skipped, so the callback still gets
 * whatever parsed. Empty text stops after a warning and never reaches the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections;

class LibraryReader : MonoBehaviour
{
    private Action<Dictionary<string, SoundData>> _onSoundsLoadedCallback;

    public void Load(string csvPath, Action<Dictionary<string, SoundData>> callback)
    {
        // Only one callback is kept, so a second Load before the first finishes sends both results
        // to the later caller.
        _onSoundsLoadedCallback = callback;
        if (Utils.DEBUG_MODE) Debug.Log("Load for path: " + csvPath);
        try
        {
            StartCoroutine(GetSoundsData(csvPath, Read));
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }

    public IEnumerator GetSoundsData(string csvPath, Action<string> callback)
    {
        string data;
        if (SoundManager.DEBUG)
        {
            csvPath = GetStreamingAssetsURL() + "/" + csvPath;
            WWW www = new WWW(csvPath);
            yield return www;
            data = www.text;
        }
        else
        {
            // Resources paths take no extension, so the last four characters are cut:
            // "Audio/SoundsData.csv" becomes "Audio/SoundsData".
            csvPath = csvPath.Substring(0, csvPath.Length - 4);
            if (Utils.DEBUG_MODE) Debug.Log(csvPath);
            ResourceRequest req = Resources.LoadAsync<TextAsset>(csvPath);
            yield return req;
            data = (req.asset as TextAsset).text;
        }
        if (data != string.Empty)
        {
            callback(data);
        }
        else
        {
            Debug.LogWarning("There is no file at " + csvPath + " or this file is empty!");
        }
    }

    private void Read(string audioData)
    {
        Dictionary<string, SoundData> result = new Dictionary<string, SoundData>();
        try
        {
            var lines = Regex.Split(audioData, Environment.NewLine).ToList().Where(s => !string.IsNullOrEmpty(s) && !s.StartsWith("=")).ToList();
            // The header is removed only on an exact match. Other header text is parsed as data,
            // where its words fail number conversion and log a warning.
            if ((lines.Count > 0) && (lines[0] == "id,filePath,pitchMin,pitchMax,volumeMin,volumeMax,distanceMin,distanceMax,variants"))
            {
                lines.RemoveAt(0);
            }
            foreach (string line in lines)
            {
                try
                {
                    string[] values = Regex.Split(line, ",");
                    if (IsValid(values))
                    {
                        // A repeated id throws into the row's catch, so the first row for an id
                        // wins and later ones are only logged.
                        if (result.ContainsKey(values[0])) throw new Exception("Key " + values[0] + " is already loaded!");
                        SoundData soundData = new SoundData(values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7], values[8]);
                        result.Add(values[0], soundData);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Warning while decoding CSV line! " + e.Message);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error while decoding CSV! " + e.Message);
        }
        if (_onSoundsLoadedCallback != null)
        {
            _onSoundsLoadedCallback(result);
        }
    }

    private static bool IsValid(string[] values)
    {
        // A wrong field count throws, so the caller logs a warning; a value containing a comma
        // splits into extra fields and is rejected this way. An empty id returns false and the row
        // is skipped silently.
        if (values.Length != 9) throw new Exception("Line have " + values.Length + " values instead of 9.");
        if (string.IsNullOrEmpty(values[0])) return false;
        return true;
    }

    public static string GetStreamingAssetsURL()
    {
        // Builds a jar:file URL into the assets folder inside the application archive, the form
        // Unity uses for streaming assets on Android.
        return "jar:file://" + Application.dataPath + "!/assets/";
    }
}
