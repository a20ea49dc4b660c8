/*
 * Loads the code library file from GamePath.LOCAL_ROOT_PATH into memory and exposes it. LoadConfig
 * calls Init to test or reload the local file, and Main later reads Assembly to start the game.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class LoadDll
{
    /// <summary>
    /// Base name shared with LoadConfig for the bundled resource, the local .dll and the downloaded
    /// .dll.lzma.
    /// </summary>
    public static string DLL_NAME = "UpdateScripts";

    private static Assembly mAssembly = null;

    /// <summary>
    /// Logs an error and returns null until Init has loaded something.
    /// </summary>
    public static Assembly Assembly
    {
        get
        {
            if (mAssembly != null)
            {
                return mAssembly;
            }
            else
            {
                Debug.LogError("没有代码文件!");
                return null;
            }
        }
    }

    public static bool Init()
    {
        string path = GamePath.LOCAL_ROOT_PATH + "/" + DLL_NAME + ".dll";
        if (File.Exists(path))
        {
            try
            {
                //加载Assembly 
                byte[] file = File.ReadAllBytes(path);
                // The assembly is loaded from bytes read off disk; each successful call replaces
                // mAssembly.
                mAssembly = Assembly.Load(file);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        else
        {
            Debug.LogError(String.Format("无法找到 {0}", path));
        }
        return false;
    }
}
