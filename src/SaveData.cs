/*
 * Describes one saved game as four named files under a data directory (map, controllers, metadata
 * and transient) and holds their bytes in memory. The constructors chain down to the six-argument
 * one. When not given, the directory defaults to Utils.GetSafePersistentDataPath and the transient
 * and meta names to GameSerializer constants. Path properties build each file's path plus .tmp and
 * .backup variants, and GetData maps a file name back to its buffer. A read-only save needs only
 * its map file to exist, and it starts with cloud sync off.
 */
using UnityEngine;
using System.IO;

public class SaveData
{
    public string mapDataName;
    public string controllersDataName;
    public string metaDataName;
    public string transientDataName;
    public int version;

    private string _dataPath;
    private bool _isReadOnly;
    private bool _syncWithCloud;

    public byte[] mapData;
    public byte[] controllersData;
    public byte[] metaData;
    public byte[] transientData;

    /// <summary>
    /// Argument order matters: transient comes before meta in the chained call.
    /// </summary>
    public SaveData(string map, string controllers, bool isReadonly = false) : this(map, controllers,
        GameSerializer.TRANSIENT_OBJECTS, GameSerializer.METADATA, isReadonly)
    {

    }

    public SaveData(string persistentDataPath, string map, string controllers, bool isReadonly = false) : this(persistentDataPath, map, controllers,
        GameSerializer.TRANSIENT_OBJECTS, GameSerializer.METADATA, isReadonly)
    {

    }

    public SaveData(string map, string controllers, string transient, string meta, bool isReadonly = false) : this(Utils.GetSafePersistentDataPath(), map, controllers, transient, meta, isReadonly)
    {

    }

    public SaveData(string persistentDataPath, string map, string controllers, string transient, string meta, bool isReadonly = false)
    {
        mapDataName = map;
        controllersDataName = controllers;
        metaDataName = meta;
        transientDataName = transient;
        _isReadOnly = isReadonly;
        // Cloud sync starts as the opposite of read-only but can be changed later through
        // syncWithCloud.
        _syncWithCloud = !isReadonly;

        // The version is that of the running build, not one read from the files.
        version = Utils.GetCurrentStateVersion();

        _dataPath = persistentDataPath;
    }

    public bool isReadonly
    {
        get
        {
            return _isReadOnly;
        }
    }

    public bool syncWithCloud
    {
        get
        {
            return _syncWithCloud;
        }
        set
        {
            _syncWithCloud = value;
        }
    }

    public bool Exists()
    {
        if (isReadonly)
        {
            return File.Exists(mapDataPath);
        }
        // A writable save exists only if both the map and controllers files exist; the meta and
        // transient files are not checked.
        return File.Exists(mapDataPath) && File.Exists(controllersDataPath);
    }

    public bool Exists(string dataName)
    {
        return File.Exists(GetFilePath(dataName));
    }

    public void Delete(string dataName)
    {
        File.Delete(GetFilePath(dataName));
    }

    /// <summary>
    /// A missing file gives DateTime.MinValue, which is earlier than any real write time.
    /// </summary>
    public System.DateTime GetLastWriteTime(string filePath)
    {
        if (File.Exists(filePath))
        {
            return File.GetLastWriteTime(filePath);
        }
        return System.DateTime.MinValue;
    }

    /// <summary>
    /// name must not be null, since Equals is called on it. Names are checked in the order map,
    /// controllers, transient, meta, so if two names are equal the earlier buffer wins; an unknown
    /// name gives null.
    /// </summary>
    public byte[] GetData(string name)
    {
        if (name.Equals(mapDataName))
        {
            return mapData;
        }

        if (name.Equals(controllersDataName))
        {
            return controllersData;
        }

        if (name.Equals(transientDataName))
        {
            return transientData;
        }

        if (name.Equals(metaDataName))
        {
            return metaData;
        }

        return null;
    }

    public void Clear()
    {
        mapData = null;
        controllersData = null;
        transientData = null;
        metaData = null;
    }

    #region Path Utilities

    public string GetFilePath(string name)
    {
        // A data path of "/data" and a name of "map" give "/data/map", and a null name gives null.
        return name == null ? null : string.Format("{0}/{1}", _dataPath, name);
    }

    public string dataPath
    {
        get
        {
            return _dataPath;
        }
    }

    public string mapDataPath
    {
        get
        {
            return GetFilePath(mapDataName);
        }
    }

    public string controllersDataPath
    {
        get
        {
            return GetFilePath(controllersDataName);
        }
    }

    public string metaDataPath
    {
        get
        {
            return GetFilePath(metaDataName);
        }
    }

    public string transientDataPath
    {
        get
        {
            return GetFilePath(transientDataName);
        }
    }

    /* Temporary backup path */

    public string tmpMapDataPath
    {
        get
        {
            // Each of these temp paths is null when its buffer is null.
            return mapData == null ? null : mapDataPath + ".tmp";
        }
    }

    public string tmpControllersDataPath
    {
        get
        {
            return controllersData == null ? null : controllersDataPath + ".tmp";
        }
    }

    public string tmpTransientDataPath
    {
        get
        {
            return transientData == null ? null : transientDataPath + ".tmp";
        }
    }

    public string tmpMetaDataPath
    {
        get
        {
            return metaDataPath == null ? null : metaDataPath + ".tmp";
        }
    }

    /* Version backup path */

    public string backupMapDataPath
    {
        get
        {
            // Backup paths depend only on the name being set, not on any buffer being loaded.
            return mapDataName == null ? null : mapDataPath + ".backup";
        }
    }

    public string backupControllersDataPath
    {
        get
        {
            return controllersDataName == null ? null : controllersDataPath + ".backup";
        }
    }

    public string backupTransientDataPath
    {
        get
        {
            return transientDataName == null ? null : transientDataPath + ".backup";
        }
    }

    public string backupMetaDataPath
    {
        get
        {
            return metaDataPath == null ? null : metaDataPath + ".backup";
        }
    }
    #endregion
}
