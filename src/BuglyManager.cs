using UnityEngine;

public class BuglyManager {

	private const string BuglyAppIDForiOS="YOUR_BUGLY_IOS_APP_ID";
	private const string BuglyAppIDForAndroid="YOUR_BUGLY_ANDROID_APP_ID";

	public BuglyManager ()
	{
	}

	public static void initBugly(){
		BuglyAgent.ConfigDebugMode (false);
		BuglyAgent.ConfigDefault (null,GlobalConfig.version,null,0);
		BuglyAgent.ConfigAutoReportLogLevel (LogSeverity.LogError);
		BuglyAgent.ConfigAutoQuitApplication (false);
		BuglyAgent.RegisterLogCallback (null);

		string appId = string.Empty;
#if UNITY_EDITOR

#elif UNITY_IPHONE
		appId=BuglyAppIDForiOS;
#elif UNITY_ANDROID
		appId=BuglyAppIDForAndroid;
#else
        IdLog.trace("Init the bugly sdk failed: unsupportable platform+{0}", AppPlatformUtility.getBaseAppPlatform());
#endif
		
		if (!string.IsNullOrEmpty (appId)) {
			BuglyAgent.InitWithAppId (appId);
			Debug.Log("Init the bugly sdk with app id:"+appId);
		}

	}


}
