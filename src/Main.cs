/*
 * Startup component. Awake caps the frame rate at 25, logs device details, and calls
 * BuglyManager.initBugly and LoadFont.Init. Start waits two seconds and runs LoadConfig.Init to
 * completion. Only if that succeeds does it invoke the static parameterless GameRoot.Init from the
 * loaded library.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour
{
    void Awake()
    {
        Application.targetFrameRate = 25;

        Debug.Log(String.Format("游戏质量 : {0}", QualitySettings.names[QualitySettings.GetQualityLevel()]));
        Debug.Log(String.Format("分辨率 : {0}x{1}", Screen.width, Screen.height));
        Debug.Log(String.Format("系统内存 : {0}", SystemInfo.systemMemorySize));
        Debug.Log(String.Format("显存 : {0}", SystemInfo.graphicsMemorySize));
        Debug.Log(String.Format("帧率 : {0}", Application.targetFrameRate));

        BuglyManager.initBugly();
        LoadFont.Init();
    }

    IEnumerator Start()
    {
        // 等待闪屏结束
        yield return new WaitForSeconds(2f);
        // 资源加载
        yield return StartCoroutine(LoadConfig.Init());
        // 初始化失败直接推出
        if (!LoadConfig.initSuccessed)
        {
            yield break;
        }
        // 游戏启动
        try
        {
            // A missing type or method, or an exception thrown inside GameRoot.Init, is caught and
            // only logged.
            Type type = LoadDll.Assembly.GetType("GameRoot");
            MethodInfo method = type.GetMethod("Init", new Type[] { });
            method.Invoke(null, new object[] { });
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
