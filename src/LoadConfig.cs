/*
 * Runs the startup sequence as a coroutine. It merges the bundled and locally saved settings,
 * fetches the server configuration from a list of URLs, and checks and reshapes its URL lists. It
 * then applies the client update rules and makes sure the code library file exists locally,
 * downloading a new one when the server version differs or the local one fails to load. Finally it
 * saves the local settings and merges everything into GlobalConfig. Progress and fatal alerts go
 * through StartUI, and every fatal path ends the coroutine without setting initSuccessed, which
 * Main checks afterward.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

public static class LoadConfig
{
    /// <summary>
    /// Set to true only as the last step of Init; every early exit leaves it false.
    /// </summary>
    public static bool initSuccessed = false;

    public static string CONFIG_FILE = "config.txt";
    /// <summary>
    /// Must run as a coroutine started from a MonoBehaviour, since it yields between network polls
    /// and retries; StartUI.instance is used throughout without a null check.
    /// </summary>
    public static IEnumerator Init()
    {
        // 读取配置文件
        StartUI.instance.SetTips(InternalLang.Start_1);
        TextAsset config_res = Resources.Load<TextAsset>("config");
        // The bundled config resource is merged first; local settings and the server configuration
        // are merged after it.
        GlobalConfig.Merge(config_res.text);
        Debug.Log(string.Format("内部配置内容\n{0}", config_res.text));
        Resources.UnloadAsset(config_res);

        string client_version = GlobalConfig.Get<string>("client_version", string.Empty);
        string client_group_urls = GlobalConfig.Get<string>("config_urls", string.Empty);
        // config_urls is a comma-separated list with empty entries dropped, so "a,,b," yields two
        // URLs.
        string[] groups = client_group_urls.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        // Without a single config URL nothing can be fetched, so error 101 is shown and dismissing
        // the alert quits the app.
        if (groups.Length == 0)
        {
            StartUI.instance.ShowAlart(string.Format(InternalLang.Start_2, 101), (ob) =>
            {
                Application.Quit();
            });
            Debug.LogError(string.Format("配置文件config_urls格式错误, {0}", client_group_urls));
            yield break;
        }

        // 客户端版本已更新
        if (LocalConfig.Get<string>("client_version", string.Empty) != client_version)
        {
            // When the saved client_version differs from the bundled one, the local settings are
            // discarded and reseeded with the current client and resource versions. Failing to
            // save them is fatal with code 102.
            LocalConfig.Destroy();
            LocalConfig.Add("client_version", client_version);
            LocalConfig.Add("version", GlobalConfig.version);
            if (!LocalConfig.Serialize())
            {
                StartUI.instance.ShowAlart(string.Format(InternalLang.Start_10, 102), (ob) =>
               {
                   Application.Quit();
               });
                yield break;
            }

            Debug.Log("客户端已经重新安装，忽略本地配置");
        }

        // Local settings are merged before the server request, which sends GlobalConfig.version in
        // its query.
        GlobalConfig.Merge(LocalConfig.config);

        StartUI.instance.StartProgress(0.05f, InternalLang.Start_8);

        // 从服务器拉取配置信息
        string error = string.Empty;
        Config config = null;
        // Up to five rounds over every config URL. Each failed URL waits 1 s and each failed round
        // waits 2 s, so with two URLs there are at most ten requests. The first URL that returns a
        // JSON object ends both loops.
        for (int i = 0; i < 5; ++i)
        {
            for (int j = 0; j < groups.Length; ++j)
            {
                string url = groups[j];

                WWWEx ex = new WWWEx(string.Format("{0}?ver={1}&client_ver={2}&platform={3}&target={4}&identifier={5}",
                    url,
                    GlobalConfig.version,
                    client_version,
                    GlobalConfig.Get<string>("platform", string.Empty),
                    GlobalConfig.Get<string>("build_target", string.Empty),
                    Application.identifier), 0, 20);
                ex.Start();
                // Polled every half second, updating the sub-progress bar, until the request
                // finishes.
                while (!ex.isDone)
                {
                    StartUI.instance.SetSubProgress(ex.progress, InternalLang.Start_8);
                    yield return new WaitForSeconds(0.5f);
                }

                // Each failure is appended to error, which is only logged if every attempt fails.
                if (!string.IsNullOrEmpty(ex.error) || ex.www == null)
                {
                    error += string.Format("{0}->{1}  \n", url, ex.error);
                    yield return new WaitForSeconds(1f);
                    continue;
                }

                Debug.Log(string.Format("成功获取服务器配置 {0}\n{1}", ex.url, ex.www.text));

                try
                {
                    JsonData obj = JsonMapper.ToObject(ex.www.text);
                    // Only a JSON object becomes a Config. An array, a scalar or a parse exception
                    // leaves config null and counts as a failed attempt.
                    if (obj.IsObject)
                    {
                        config = new Config(obj);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                if (config == null)
                {
                    error += string.Format("文件格式错误：{0}  \n", ex.www.text);
                    yield return new WaitForSeconds(1f);
                    continue;
                }

                // Leaves the URL loop; the config != null check below then leaves the round loop.
                break;
            }

            if (config != null)
            {
                break;
            }

            yield return new WaitForSeconds(2f);
        }

        if (config == null)
        {
            Debug.LogError("无法获取服务器配置，错误信息：" + error);
            StartUI.instance.ShowAlart(InternalLang.Start_13, (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }

        // This and the following checks stop startup with an alert naming the field when the
        // server configuration lacks a required value.
        if (string.IsNullOrEmpty(config.version))
        {
            Debug.LogError("配置文件version错误");
            StartUI.instance.ShowAlart("配置文件version错误", (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }

        if (string.IsNullOrEmpty(config.Get<string>("latest_client_version", string.Empty)))
        {
            Debug.LogError("配置文件latest_client_version错误");
            StartUI.instance.ShowAlart("配置文件latest_client_version错误", (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }

        client_group_urls = config.Get<string>("dll_urls", string.Empty);
        // dll_urls is replaced in config by the split array, which the code download loop later
        // reads back with Get<string[]>.
        string[] dll_urls = client_group_urls.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        if (dll_urls.Length == 0)
        {
            Debug.LogError("配置文件dll_urls错误");
            StartUI.instance.ShowAlart("配置文件dll_urls错误", (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }
        else
        {
            config.Add("dll_urls", dll_urls);
        }

        client_group_urls = config.Get<string>("ab_urls", string.Empty);
        string[] ab_urls = client_group_urls.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        if (ab_urls.Length == 0)
        {
            Debug.LogError("配置文件ab_urls错误");
            StartUI.instance.ShowAlart("配置文件ab_urls错误", (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }
        // ab_urls is stored with an empty string at index 0 and the server URLs after it, so "x,y"
        // becomes ["", "x", "y"].
        string[] all_ab_urls = new string[ab_urls.Length + 1];
        all_ab_urls[0] = string.Empty;
        ab_urls.CopyTo(all_ab_urls, 1);
        config.Add("ab_urls", all_ab_urls);

        // Only a missing client_url fails here. An empty value passes this check and is handled by
        // the update checks below.
        if (config.Get<string>("client_url") == null)
        {
            Debug.LogError("配置文件client_url错误");
            StartUI.instance.ShowAlart("配置文件client_url错误", (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }

        string enter_urls = config.Get<string>("enter_urls", string.Empty);
        string[] enterurls = enter_urls.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        if (enterurls.Length == 0)
        {
            Debug.LogError("配置文件enter_urls错误");
            StartUI.instance.ShowAlart("配置文件enter_urls错误", (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }
        // enter_urls is likewise stored back as the split array.
        config.Add("enter_urls", enterurls);

        //获取白名单信息
        string whiteListUrl = config.Get<string>("white_list_urls", string.Empty);
        // The whitelist request runs only when a URL is configured, and a failed request is
        // ignored. whiter is added only on success and is true only when the body is exactly "1".
        if (!string.IsNullOrEmpty(whiteListUrl))
        {
            WWWEx ex = new WWWEx(whiteListUrl, 0, 10);
            yield return ex.Start();
            if (string.IsNullOrEmpty(ex.error) && ex.www != null)
            {
                Debug.Log(string.Format("成功获取白名单 {0}\n{1}", ex.url, ex.www.text));
                config.Add("whiter", ex.www.text == "1");
            }
            ex = null;
        }

        StartUI.instance.EndProgress(InternalLang.Start_8);
        // 检查新配置
        string latest_version = config.Get<string>("latest_client_version", string.Empty);
        string lowest_version = config.Get<string>("lowest_client_version", string.Empty);
        Debug.Log(string.Format("服务器最新版本 {0}，最低版本 {1}, 客户端版本 {2}", latest_version, lowest_version, client_version));
        int latest = Config.CompareVersion(client_version, latest_version);
        // When lowest_client_version is absent, lowest is forced to 1, so only the comparison with
        // latest_client_version decides the update path.
        int lowest = !string.IsNullOrEmpty(lowest_version) ? Config.CompareVersion(client_version, lowest_version) : 1;

        // Any delay_update_client value other than "false" skips both update checks; a missing key
        // counts as "false".
        if (GlobalConfig.Get<string>("delay_update_client", "false") == "false")
        {
            // 强更
            string clientUrl = config.Get<string>("client_url", string.Empty);
            // A negative comparison with the lowest version, or a positive one with the latest
            // version, stops startup. With a client_url the user can open it, after which the app
            // quits ten seconds later, or quit; without one only a quit alert is shown.
            if (lowest < 0 || latest > 0)
            {
                if (!string.IsNullOrEmpty(clientUrl))
                {
                    StartUI.instance.ShowAlart(InternalLang.Start_5, (ob) =>
                   {
                       Debug.Log(string.Format("更新客户端, {0}", clientUrl));
                       Application.OpenURL(clientUrl);
                       Thread.Sleep(10000);
                       Application.Quit();
                   },
                    (ob) =>
                    {
                        Application.Quit();
                    });
                }
                else
                {
                    StartUI.instance.ShowAlart(InternalLang.Start_11, (ob) =>
                    {
                        Application.Quit();
                    });
                }
                yield break;
            }

            // 提示更新
            if (lowest >= 0 && latest < 0 && !string.IsNullOrEmpty(clientUrl))
            {
                // For an optional update the coroutine waits frame by frame. Accepting opens
                // client_url and quits, while declining clears wait and lets startup continue.
                bool wait = true;
                StartUI.instance.ShowAlart(InternalLang.Start_12, (ob) =>
                {
                    Debug.Log(string.Format("更新客户端, {0}", clientUrl));
                    Application.OpenURL(clientUrl);
                    Thread.Sleep(10000);
                    Application.Quit();
                }, (ob) =>
                {
                    wait = false;
                });
                while (wait)
                {
                    yield return null;
                }
            }
        }
        else
        {
            Debug.Log("延迟更新客户端");
        }

        // When the client is not exactly at latest_client_version, the server resource version is
        // replaced by the local one. The needLoadCode check then cannot force a download by
        // version, and only a failed local load triggers one.
        if (latest != 0)
        {
            config.Add("version", GlobalConfig.version);
            Debug.Log("不是最新客户端版本，修改服务器资源版本为本地资源版本");
        }

        StartUI.instance.StartProgress(0.1f, InternalLang.Start_9);
        // 下载初始化资源
        string lastCodeFile = GamePath.LOCAL_ROOT_PATH + "/" + LoadDll.DLL_NAME + ".dll";
        // The bundled library in Resources is written out when release_dll has not been saved as
        // "true" or the file is missing.
        if (LocalConfig.Get<string>("release_dll", "false") == "false" || !File.Exists(lastCodeFile))
        {
            Debug.Log("释放内置代码:" + LoadDll.DLL_NAME);
            TextAsset localScriptRes = Resources.Load<TextAsset>(LoadDll.DLL_NAME);
            if (localScriptRes == null)
            {
                Debug.LogError("内置代码不存在，请检查打包流程！");
                yield break;
            }

            bool releaseSucceed = false;
            // Up to ten write attempts 0.1 s apart. An attempt counts only if the file then exists
            // with a nonzero length.
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    File.WriteAllBytes(lastCodeFile, localScriptRes.bytes);
                    FileInfo lastInfo = new FileInfo(lastCodeFile);
                    if (lastInfo.Exists && lastInfo.Length > 0)
                    {
                        releaseSucceed = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }

                yield return new WaitForSeconds(0.1f);
            }

            Resources.UnloadAsset(localScriptRes);

            if (!releaseSucceed)
            {
                StartUI.instance.ShowAlart(string.Format(InternalLang.Start_10, 103), (ob) =>
                {
                    Application.Quit();
                });
                yield break;
            }

            // The flag is saved at once so later launches skip rewriting the bundled library; a
            // failed save is fatal with code 104.
            LocalConfig.Add("release_dll", "true");
            if (!LocalConfig.Serialize())
            {
                StartUI.instance.ShowAlart(string.Format(InternalLang.Start_10, 104), (ob) =>
                {
                    Application.Quit();
                });
                yield break;
            }
        }

        // Evaluation short-circuits: when the versions differ, Init is not called here and the
        // library is loaded only after the download. When they match, a failed local load still
        // forces a download.
        bool needLoadCode = config.version != GlobalConfig.version || !LoadDll.Init();
        if (needLoadCode)
        {
            Debug.Log("需要更新代码!");

            string[] dll_url_list = config.Get<string[]>("dll_urls", new string[] { });
            // There is no attempt limit. URLs are cycled in order, with i wrapping to 0 past the
            // end and a 1 s pause after a failed download, decompression or load. Only a failed
            // file write ends the loop early.
            for (int i = 0; ; )
            {
                if (i >= dll_url_list.Length)
                {
                    i = 0;
                }
                string url = dll_url_list[i++] + "/" + LoadDll.DLL_NAME + ".dll.lzma";
                WWWEx ex = new WWWEx(url, 0, 10);
                ex.Start();
                while (!ex.isDone)
                {
                    StartUI.instance.SetSubProgress(ex.progress, InternalLang.Start_9);
                    yield return null;
                }
                if (!string.IsNullOrEmpty(ex.error) || ex.www == null)
                {
                    Debug.LogError(string.Format("下载服务器代码失败 url={0}, error={1}", url, ex.error));
                    yield return new WaitForSeconds(1f);
                    continue;
                }

                Debug.Log(string.Format("成功获取代码 {0}", ex.url));

                byte[] outBuffer = null;
                int result = -1;
                try
                {
                    // The .lzma payload is decompressed into outBuffer. Any result other than 0
                    // counts as failure, and the next URL is tried.
                    result = lzma.decompressBuffer(ex.www.bytes, ref outBuffer, true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (result != 0 || outBuffer.Length == 0)
                {
                    yield return new WaitForSeconds(1f);
                    continue;
                }

                ex = null;

                bool writeSucceed = true;
                try
                {
                    File.WriteAllBytes(lastCodeFile, outBuffer);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    writeSucceed = false;
                }
                outBuffer = null;
                if (!writeSucceed)
                {
                    StartUI.instance.ShowAlart(string.Format(InternalLang.Start_10, 105), (ob) =>
                    {
                        Application.Quit();
                    });
                    yield break;
                }

                // The newly written file is loaded; if that fails, the next URL is tried.
                if (!LoadDll.Init())
                {
                    yield return new WaitForSeconds(1f);
                    continue;
                }
                break;
            }
        }

        // When latest != 0 this stores the local resource version that replaced the server one
        // earlier.
        LocalConfig.Add("version", config.version);
        // 全部基础资源下载完成，更新本地配置
        if (!LocalConfig.Serialize())
        {
            StartUI.instance.ShowAlart(string.Format(InternalLang.Start_10, 106), (ob) =>
            {
                Application.Quit();
            });
            yield break;
        }

        // 合并配置并开始游戏
        GlobalConfig.Merge(LocalConfig.config);
        // The server configuration is merged last, after the saved local settings, and only then
        // is initSuccessed set so Main can proceed.
        GlobalConfig.Merge(config);
        StartUI.instance.EndProgress(InternalLang.Start_4);
        initSuccessed = true;
        Debug.Log(string.Format("资源版本 {0}", GlobalConfig.version));
        Debug.Log(string.Format("客户端版本 {0}", client_version));
    }
}
