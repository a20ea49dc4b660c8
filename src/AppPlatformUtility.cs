/*
 * Passes through the running platform as Unity's Application.platform reports it.
 */
using UnityEngine;

public static class AppPlatformUtility
{
    public static RuntimePlatform getBaseAppPlatform()
    {
        return Application.platform;
    }
}
