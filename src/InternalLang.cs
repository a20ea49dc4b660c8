/// <summary>
/// Holds Chinese startup and resource-update text as mutable static strings: progress and
/// completion notices, failure and storage messages whose {0} takes an error code, confirm and
/// cancel labels, and prompts to redownload or update the client.
/// </summary>
public static class InternalLang
{
    //Resource Update
    public static string Start_1 = "正在初始化";
    public static string Start_2 = "初始化失败，如果该问题反复出现，请重新安装游戏，错误码 {0}";
    public static string Start_3 = "提示";
    public static string Start_4 = "初始化完毕";

    public static string Start_5 = "客户端已更新，需要重新下载，是否跳转到下载页面？取消，退出游戏";
    public static string Start_6 = "确定";
    public static string Start_7 = "取消";

    public static string Start_8 = "正在更新配置";
    public static string Start_9 = "正在更新关键资源";
    public static string Start_10 = "[E8CD9F]无法写入文件，请清理存储空间，如果该问题反复出现，请重新安装游戏，错误码 {0}[-]";
    public static string Start_11 = "客户端已更新，请前往原有应用商店更新下载！新版客户端上架需要时间，请耐心等候";
    public static string Start_12 = "客户端已更新，建议重新下载，是否跳转到下载页面？取消，继续游戏";
    public static string Start_13 = "确保网络连接正常后，请重启游戏继续尝试";
}
