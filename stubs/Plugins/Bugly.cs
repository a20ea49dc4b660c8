// Stand-in for the Bugly crash-reporting SDK, a service that is not here: it takes the calls and
// reports nothing.
public enum LogSeverity
{
    LogError
}

public static class BuglyAgent
{
    public delegate void LogCallbackDelegate(string condition, string stackTrace);

    public static void ConfigDebugMode(bool enable)
    {
    }

    public static void ConfigDefault(string channel, string version, string user, long delay)
    {
    }

    public static void ConfigAutoReportLogLevel(LogSeverity level)
    {
    }

    public static void ConfigAutoQuitApplication(bool autoQuit)
    {
    }

    public static void RegisterLogCallback(LogCallbackDelegate handler)
    {
    }

    public static void InitWithAppId(string appId)
    {
    }
}
