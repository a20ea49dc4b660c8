/*
 * Keeps settings in a JSON file under the persistent data folder: loaded on first use, changed in
 * memory by Add, saved only by Serialize, and cleared, file included, by Destroy.
 */
using System;
using System.IO;

using UnityEngine;

using LitJson;

public static class LocalConfig
{
    private static Config mConfig = null;
    private static string mPath = null;

    private static string FilePath
    {
        get { return GamePath.LOCAL_ROOT_PATH + "/" + LoadConfig.CONFIG_FILE; }
    }

    public static Config config
    {
        get
        {
            // The first access finds mPath null and loads; a later change of the computed path
            // reloads too, and a missing or unparsable file leaves an empty Config.
            if (mPath != FilePath)
            {
                mConfig = new Config();
                mPath = FilePath;
                if (File.Exists(mPath))
                {
                    try
                    {
                        mConfig = new Config(JsonMapper.ToObject(File.ReadAllText(mPath)));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            return mConfig;
        }
    }

    public static T Get<T>(string key, T fallback)
    {
        return config.Get<T>(key, fallback);
    }

    public static void Add(string key, object value)
    {
        config.Add(key, value);
    }

    public static void Destroy()
    {
        mConfig = new Config();
        mPath = FilePath;
        File.Delete(mPath);
    }

    public static bool Serialize()
    {
        try
        {
            // Values read from the file became strings, so a loaded {"n":1} is written back as
            // {"n":"1"}.
            File.WriteAllText(FilePath, JsonMapper.ToJson(config.values));
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }
}
