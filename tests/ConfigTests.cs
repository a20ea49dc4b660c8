/*
 * Checks the configuration helpers and the download wrapper: version comparison, typed reads from
 * a JSON config with fallbacks, the local config kept under Engine.persistentDataPath, and WWWEx
 * against a served file, a missing file and a listener that never answers. Each test that touches
 * files or the network runs inside its own TestGame, which gives it fresh folders and captures the
 * log.
 */
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void CompareVersion_compares_number_by_number()
    {
        // Segments compare as numbers, so 10 beats 9 even though "10" sorts before "9" as text.
        // The third case expects a missing trailing segment to count as 0.
        Assert.True(Config.CompareVersion("1.0.10", "1.0.9") > 0);
        Assert.True(Config.CompareVersion("1.2", "1.10") < 0);
        Assert.Equal(0, Config.CompareVersion("1.0", "1.0.0"));
    }

    [Fact]
    public void Config_from_json_keeps_strings_and_falls_back_on_missing_or_other_types()
    {
        // count is a JSON number, and Get<string> is expected to give its text "3". A missing key
        // with no fallback gives null, and asking for a string array where the value is a string
        // gives the fallback.
        Config config = new Config(JsonMapper.ToObject("{\"version\":\"1.2\",\"count\":3}"));
        Assert.Equal("1.2", config.version);
        Assert.Equal("3", config.Get<string>("count"));
        Assert.Null(config.Get<string>("client_url"));
        Assert.Equal("x", config.Get<string>("missing", "x"));
        Assert.Equal(new[] { "a" }, config.Get<string[]>("version", new[] { "a" }));
        // Add overwrites an existing key, and the version property follows it.
        config.Add("version", "2.0");
        Assert.Equal("2.0", config.version);
    }

    [Fact]
    public void LocalConfig_is_written_read_back_and_destroyed()
    {
        using (new TestGame())
        {
            // Serialize writes under the current persistentDataPath. Pointing the path at another
            // folder must hide the value, and pointing it back must restore it, so the asserts
            // expect Get to read under whichever path is current.
            string device = Engine.persistentDataPath;
            LocalConfig.Add("version", "1.0.1");
            Assert.True(LocalConfig.Serialize());
            Engine.persistentDataPath = device + "2";
            Assert.Equal(string.Empty, LocalConfig.Get<string>("version", string.Empty));
            Engine.persistentDataPath = device;
            Assert.Equal("1.0.1", LocalConfig.Get<string>("version", string.Empty));

            // Destroy must both delete the file and forget the value held in memory.
            LocalConfig.Destroy();
            Assert.False(File.Exists(Path.Combine(device, LoadConfig.CONFIG_FILE)));
            Assert.Equal(string.Empty, LocalConfig.Get<string>("version", string.Empty));
        }
    }

    [Fact]
    public void WWWEx_ends_with_the_answer_an_http_error_or_a_timeout()
    {
        using (TestGame game = new TestGame())
        {
            // Serve answers from the copied www folder on this game's port, and white_list.txt
            // there is expected to hold "1".
            game.Serve();
            WWWEx ok = Fetch(string.Format("http://127.0.0.1:{0}/white_list.txt?ver=1", game.port), 5);
            Assert.Equal(string.Empty, ok.error);
            Assert.Equal("1", ok.www.text);

            Assert.StartsWith("404", Fetch(string.Format("http://127.0.0.1:{0}/none.txt", game.port), 5).error);

            // The listener is started but never accepts or answers, so the TCP connection can open
            // while no reply ever comes. The timeout of WWWEx then fires, error is "timeout" and
            // www stays null.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            WWWEx slow = Fetch(string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)silent.LocalEndpoint).Port), 1);
            silent.Stop();
            Assert.Equal("timeout", slow.error);
            Assert.Null(slow.www);
        }
    }

    // Waits on WWWEx.Start as a coroutine would.
    static WWWEx Fetch(string url, float timeout)
    {
        // Steps the enumerator every 10 ms until it ends and ignores what it yields, much as a
        // coroutine is resumed once per frame.
        WWWEx ex = new WWWEx(url, 0, timeout);
        IEnumerator wait = ex.Start();
        while (wait.MoveNext())
            Thread.Sleep(10);
        return ex;
    }
}
