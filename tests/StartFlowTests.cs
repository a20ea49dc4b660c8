/*
 * Runs start-up end to end against a local server built from the copied www folder.
 * LoadConfig.Init is expected to fetch the server config, compare versions, download or release
 * the hot-update assembly, load it and end in GameRoot.Init. The tests change one key of the
 * client or server config at a time to reach each branch: releasing the bundled code, downloading
 * newer code, a client below the lowest or latest version, broken configs and no server. Outcomes
 * are read from LoadConfig.initSuccessed, the log, the files in the persistent folder and the
 * alert text.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartFlowTests
{
    [Fact]
    public void Main_starts_the_game_into_GameRoot_Init()
    {
        using (TestGame game = new TestGame())
        {
            game.Serve();
            // Main's set-up takes effect as soon as it is added, so the frame rate, the font hook
            // and the failed SDK start can be checked before any frame runs.
            StartScene.Build();
            new GameObject("Main").AddComponent<Main>();
            Assert.Equal(25, Application.targetFrameRate);
            Assert.NotNull(UILabel.refreshFont);
            Assert.Contains("Init the bugly sdk failed: unsupportable platform", game.log);

            // After that the whole start runs on engine frames, with up to 30 seconds to reach the
            // hot-update entry point.
            Assert.True(Engine.RunUntil(() => game.log.Contains("GameRoot.Init: entered the hot-update code"), 30));
            Assert.True(LoadConfig.initSuccessed);
        }
    }

    [Fact]
    public void First_run_releases_the_built_in_code_and_loads_it()
    {
        using (TestGame game = new TestGame())
        {
            // With the server's version set to 1.0.0 nothing is downloaded. The code bundled in
            // Resources is released to the persistent folder instead, and the local config records
            // client_version and release_dll.
            game.Set("www/config.json", "version", "1.0.0");
            game.Serve();
            game.RunStart();
            Assert.True(LoadConfig.initSuccessed);
            Assert.Contains("释放内置代码", game.log);
            Assert.DoesNotContain("需要更新代码", game.log);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Engine.resourcesPath, "UpdateScripts.bytes")),
                File.ReadAllBytes(Path.Combine(Engine.persistentDataPath, "UpdateScripts.dll")));
            Assert.NotNull(LoadDll.Assembly.GetType("GameRoot"));
            // The local config is parsed straight from the file rather than through LocalConfig,
            // so these asserts check what reached the disk.
            Config local = new Config(LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(Engine.persistentDataPath, LoadConfig.CONFIG_FILE))));
            Assert.Equal("1.0.0", local.Get<string>("client_version"));
            Assert.Equal("true", local.Get<string>("release_dll"));
        }
    }

    [Fact]
    public void Newer_server_version_downloads_unpacks_and_loads_the_code()
    {
        using (TestGame game = new TestGame())
        {
            // With the sample server config unchanged, its version 1.0.1 counts as newer. The
            // assembly is therefore downloaded from the served folder and written byte for byte to
            // the persistent folder, and both the local and global configs then carry 1.0.1.
            game.Serve();
            game.RunStart();
            Assert.True(LoadConfig.initSuccessed);
            Assert.Contains("成功获取代码", game.log);
            Assert.Equal(File.ReadAllBytes(Path.Combine(game.folder, "www", "UpdateScripts.dll")),
                File.ReadAllBytes(Path.Combine(Engine.persistentDataPath, "UpdateScripts.dll")));
            Assert.NotNull(LoadDll.Assembly.GetType("GameRoot"));
            Assert.Equal("1.0.1", LocalConfig.Get<string>("version", string.Empty));
            Assert.Equal("1.0.1", GlobalConfig.version);
            Assert.True(GlobalConfig.Get<bool>("whiter", false));
        }
    }

    [Fact]
    public void Client_below_lowest_must_update_below_latest_may_skip_or_delay_both()
    {
        using (TestGame game = new TestGame())
        {
            // Three cases run in separate games. Raising both the lowest and the latest client
            // version is expected to give the Start_5 alert, still with a cancel button shown.
            game.Set("www/config.json", "lowest_client_version", "1.1.0");
            game.Set("www/config.json", "latest_client_version", "1.1.0");
            game.Serve();
            StartUI ui = game.RunStart();
            Assert.Equal(InternalLang.Start_5, ui.mAlartTips.text);
            Assert.True(ui.mAlartCancel.gameObject.activeSelf);
        }
        using (TestGame game = new TestGame())
        {
            // Raising only the latest version gives the Start_12 alert. Clicking cancel lets
            // start-up go on without a client update, and GlobalConfig.version stays 1.0.0.
            game.Set("www/config.json", "latest_client_version", "1.1.0");
            game.Serve();
            StartUI ui = game.RunStart();
            Assert.Equal(InternalLang.Start_12, ui.mAlartTips.text);
            ui.mAlartCancel.gameObject.SendMessage("OnClick");
            Assert.True(Engine.RunUntil(() => LoadConfig.initSuccessed, 20));
            Assert.Equal("1.0.0", GlobalConfig.version);
        }
        using (TestGame game = new TestGame())
        {
            // delay_update_client in the client's own config lets start-up go on even below the
            // lowest version, and this is logged.
            game.Set("Resources/config.txt", "delay_update_client", "true");
            game.Set("www/config.json", "lowest_client_version", "1.1.0");
            game.Set("www/config.json", "latest_client_version", "1.1.0");
            game.Serve();
            game.RunStart();
            Assert.True(LoadConfig.initSuccessed);
            Assert.Contains("延迟更新客户端", game.log);
            Assert.Equal("1.0.0", GlobalConfig.version);
        }
    }

    [Fact]
    public void Config_faults_each_show_their_alert()
    {
        using (TestGame game = new TestGame())
        {
            // With no config URLs the start fails before any request, so no server is started. The
            // alert is Start_2 filled with the code 101.
            game.Set("Resources/config.txt", "config_urls", string.Empty);
            Assert.Equal(string.Format(InternalLang.Start_2, 101), game.RunStart().mAlartTips.text);
        }
        using (TestGame game = new TestGame())
        {
            // Removing dll_urls from the server config is expected to stop start-up with an alert
            // that names that key.
            game.Set("www/config.json", "dll_urls", null);
            game.Serve();
            Assert.Equal("配置文件dll_urls错误", game.RunStart().mAlartTips.text);
        }
    }

    [Fact]
    public void No_server_answering_shows_the_network_alert_after_the_retries()
    {
        using (TestGame game = new TestGame())
        {
            // Nothing listens on the port, so every config request fails. RunStart's 40-second
            // wait must cover all the retries before the Start_13 network alert shows.
            StartUI ui = game.RunStart();
            Assert.Equal(InternalLang.Start_13, ui.mAlartTips.text);
            Assert.Contains("无法获取服务器配置", game.log);
        }
    }
}
