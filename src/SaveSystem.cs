/*
 * Saves and loads the player data and per-zone environment records under
 * Application.persistentDataPath. Save writes indented JsonUtility text when running in the editor
 * unless binary output is requested, and BinaryFormatter output otherwise. Load tries
 * BinaryFormatter first and falls back to reading the file as JSON, so either format loads. The
 * serializer, stream, wrapper and text are static fields shared by every call.
 */
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Common;
using Models;
using System;
using System.Linq;

public class SaveSystem
{
    private static string                   playerFilePath          = Path.Combine(Application.persistentDataPath, "player.dat");

    /// <summary>
    /// [ZoneType] is replaced by the zone's numeric value, so a zone with value 3 is stored as
    /// environment_3.dat.
    /// </summary>
    private static string                   environmentFilePath     = Path.Combine(Application.persistentDataPath, "environment_[ZoneType].dat");

    private static FileInfo[]               _fileInfoArray;

    private static JsonHelper.Wrapper<SaveDataItem>    _wrapper;

    private static string                   _dataJson;

    private static BinaryFormatter          _formatter;

    private static FileStream               _stream;

    #region Player

    public static void SavePlayer(bool saveAsBinary = false)
    {
        Save(PlayerData.instance, playerFilePath, saveAsBinary);

        Helper.Log("Player Saved! : " + playerFilePath);
    }
    
    public static PlayerData LoadPlayer()
    {
        Helper.Log("LoadPlayer");
        Debug.Log("Load Player : " + playerFilePath);
        return Load<PlayerData>(playerFilePath);
    }

    #endregion Player
    
    #region Environment

    public static void SaveEnvironment(ZoneId zone, SaveDataObject[] saveDataObjectArray, bool saveAsBinary = false)
    {
        // Records are copied out in array order and then wrapped, because JsonUtility cannot
        // serialize a bare array at the top level.
        var saveDataItems   = new SaveDataItem[saveDataObjectArray.Length];

        for (int i = 0; i < saveDataObjectArray.Length; i++)
        {
            saveDataItems[i] = saveDataObjectArray[i].saveDataItem;
        }

        _wrapper = new JsonHelper.Wrapper<SaveDataItem>
        {
            Items = saveDataItems
        };

        Save(_wrapper, GetEnvironmentFileName(zone), saveAsBinary);
    }

    public static SaveDataItem[] LoadEnvironment(ZoneId _zoneName)
    {
        _wrapper = Load<JsonHelper.Wrapper<SaveDataItem>>(GetEnvironmentFileName(_zoneName));

        // A missing or unreadable file gives an empty array instead of null.
        if (_wrapper != null) return _wrapper.Items;
        
        return new SaveDataItem[] { };
    }

    private static string GetEnvironmentFileName(ZoneId _zoneType)
    {
        return environmentFilePath.Replace("[ZoneType]", ((int)_zoneType).ToString());
    }

    #endregion Environment

    #region Save Logic

    private static void Save(object _object, string _filePath, bool saveAsBinary = false)
    {
        if (Application.isEditor && !saveAsBinary)
        {
            _dataJson = JsonUtility.ToJson(_object, true);

            File.WriteAllText(_filePath, _dataJson);

            return;
        }

        _formatter  = new BinaryFormatter();
        // FileMode.Create replaces any existing file at this path.
        _stream     = new FileStream(_filePath, FileMode.Create);

        _formatter.Serialize(_stream, _object);
        _stream.Close();
    }

    static T Load <T>(string _filePath) where T : class
    {
        // Loading goes ahead, for any path, only when the player file exists; otherwise null is
        // returned.
        if (IsSaveFileExists())
        {
            try
            {
                _formatter  = new BinaryFormatter();

                using (FileStream stream = new FileStream(_filePath, FileMode.Open))
                {
                    // The as T cast gives null on a type mismatch instead of throwing.
                    var result  = _formatter.Deserialize(stream) as T;

                    stream.Close();

                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            catch
            {
                // Any failure of the binary read, including reading a JSON file, lands here and
                // the file is read again as JsonUtility text. If that also fails, a warning is
                // logged and null is returned.
                try
                {
                    _dataJson = File.ReadAllText(_filePath);

                    return (T)Convert.ChangeType(JsonUtility.FromJson<T>(_dataJson), typeof(T));
                }
                catch (Exception _exception)
                {
                    Helper.LogWarning("SaveSystem.Load() : " + _exception.Message);

                    return null;
                }
            }
        }
        else
        {
            return null;
        }
    }

    public static bool IsSaveFileExists()
    {
        return File.Exists(playerFilePath);
    }

    public static void DeleteExistingGameDatas()
    {
        // With no player file, nothing is deleted, environment files included.
        if (!IsSaveFileExists()) return;

        File.Delete(playerFilePath);

        _fileInfoArray = new DirectoryInfo(Application.persistentDataPath).GetFiles();
        
        for(int i = 0; i < _fileInfoArray.Length; i++)
        {
            // Every file whose name contains environment_ is deleted, which covers every zone's
            // file.
            if(_fileInfoArray[i].Name.Contains("environment_"))
            {
                File.Delete(Path.Combine(Application.persistentDataPath, _fileInfoArray[i].Name));
            }
        }
    }

    #endregion Save Logic
}
