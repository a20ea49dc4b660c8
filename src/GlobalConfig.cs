/*
 * Keeps one process-wide Config that JSON texts or other Configs are merged into, later values
 * replacing earlier ones key by key.
 */
using System.Collections.Generic;

using LitJson;

public static class GlobalConfig
{
    private static Config mConfig = new Config();

    public static string version
    {
        get { return mConfig.version; }
    }

    public static void Merge(string json)
    {
        Merge(new Config(JsonMapper.ToObject(json)));
    }

    public static void Merge(Config config)
    {
        foreach (KeyValuePair<string, object> pair in config.values)
        {
            // Add overwrites, so keys absent from the merged config keep their old values.
            mConfig.Add(pair.Key, pair.Value);
        }
    }

    public static T Get<T>(string key, T fallback)
    {
        return mConfig.Get<T>(key, fallback);
    }
}
