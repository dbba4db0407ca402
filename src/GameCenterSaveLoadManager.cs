using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the environment achievements of BGameCenterManager (the Survived flags) as JSON in their
/// own file under Application.persistentDataPath, so they can be re-sent after sign-in. The Seen
/// flags only track the current run's streak and are not kept.
/// </summary>
public static class GameCenterSaveLoadManager
{
    private static string path { get { return Path.Combine(Application.persistentDataPath, "gamecenter.json"); } }

    private class SaveData
    {
        public bool SurvivedGrass;
        public bool SurvivedIce;
        public bool SurvivedLava;
        public bool SurvivedSpace;
        public bool SurvivedAll;
    }

    public static void Save()
    {
        var data = new SaveData
        {
            SurvivedGrass = BGameCenterManager.SurvivedGrass,
            SurvivedIce = BGameCenterManager.SurvivedIce,
            SurvivedLava = BGameCenterManager.SurvivedLava,
            SurvivedSpace = BGameCenterManager.SurvivedSpace,
            SurvivedAll = BGameCenterManager.SurvivedAll
        };

        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));
    }

    /// <summary>
    /// Runs after every sign-in, also on resume mid-run, so a saved flag is added to the current
    /// ones and never clears an achievement earned this session. A missing or unreadable file adds
    /// nothing.
    /// </summary>
    public static void Load()
    {
        SaveData data = null;
        if (File.Exists(path))
        {
            try
            {
                data = JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Debug.LogWarning("Achievement save unreadable, using defaults: " + e.Message);
            }
        }
        if (data == null)
        {
            return;
        }

        BGameCenterManager.SurvivedGrass |= data.SurvivedGrass;
        BGameCenterManager.SurvivedIce |= data.SurvivedIce;
        BGameCenterManager.SurvivedLava |= data.SurvivedLava;
        BGameCenterManager.SurvivedSpace |= data.SurvivedSpace;
        BGameCenterManager.SurvivedAll |= data.SurvivedAll;
    }

    public static void SaveDefaultValues()
    {
        BGameCenterManager.SurvivedGrass = false;
        BGameCenterManager.SurvivedIce = false;
        BGameCenterManager.SurvivedLava = false;
        BGameCenterManager.SurvivedSpace = false;
        BGameCenterManager.SurvivedAll = false;
        Save();
    }
}
