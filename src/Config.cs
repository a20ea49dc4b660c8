/*
 * Holds string-keyed settings, filled from a parsed JSON object or by Add and read back by type
 * with a fallback; CompareVersion orders dotted version strings.
 */
using System;
using System.Collections.Generic;

using LitJson;

public class Config
{
    public Dictionary<string, object> values = new Dictionary<string, object>();

    public Config()
    {
    }

    /// <summary>
    /// 字符串保持原样，其他值保存为JSON文本
    /// </summary>
    public Config(JsonData obj)
    {
        foreach (string key in obj.Keys)
        {
            JsonData value = obj[key];
            // Strings are unwrapped and anything else keeps its JSON text, so {"port":80} stores
            // the string "80".
            values[key] = value == null ? null : value.IsString ? (string)value : value.ToJson();
        }
    }

    public string version
    {
        get { return Get<string>("version", string.Empty); }
    }

    public T Get<T>(string key)
    {
        return Get<T>(key, default(T));
    }

    public T Get<T>(string key, T fallback)
    {
        object value;
        // No conversion is made: a value is returned only when it already is a T, so
        // Get<int>("port", 0) on that "80" gives 0.
        if (values.TryGetValue(key, out value) && value is T)
        {
            return (T)value;
        }
        return fallback;
    }

    public void Add(string key, object value)
    {
        values[key] = value;
    }

    /// <summary>
    /// 逐段比较版本号，a小于b返回负数，相等返回0，大于返回正数
    /// </summary>
    public static int CompareVersion(string a, string b)
    {
        string[] x = a.Split('.');
        string[] y = b.Split('.');
        for (int i = 0; i < Math.Max(x.Length, y.Length); ++i)
        {
            // Missing or non-numeric segments count as 0, so "1.2" equals "1.2.0" and "1.10" is
            // above "1.9".
            int m = 0, n = 0;
            if (i < x.Length)
            {
                int.TryParse(x[i], out m);
            }
            if (i < y.Length)
            {
                int.TryParse(y[i], out n);
            }
            if (m != n)
            {
                return m.CompareTo(n);
            }
        }
        return 0;
    }
}
