/*
 * Gives the writable per-user data folder that local files are stored under.
 */
using UnityEngine;

public static class GamePath
{
    public static string LOCAL_ROOT_PATH
    {
        get { return Application.persistentDataPath; }
    }
}
