/*
 * Wraps a Unity WWW request with a wall-clock timeout: Start opens it and returns a coroutine that
 * ends once it finishes or times out, then error and www tell which.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// 带超时的WWW请求
/// </summary>
public class WWWEx
{
    private string mUrl;
    private float mTimeout;
    private float mStartTime;
    private bool mTimedOut = false;
    private WWW mWWW = null;

    public WWWEx(string url, int version, float timeout)
    {
        mUrl = url;
        mTimeout = timeout;
    }

    /// <summary>
    /// 立即开始请求，返回值可在协程中等待请求结束
    /// </summary>
    public IEnumerator Start()
    {
        mWWW = new WWW(mUrl);
        // isDone, progress, error and www all read the request, so Start must run before any of
        // them.
        mStartTime = Time.realtimeSinceStartup;
        return Wait();
    }

    private IEnumerator Wait()
    {
        while (!isDone)
        {
            yield return null;
        }
    }

    public string url
    {
        get { return mUrl; }
    }

    public bool isDone
    {
        get
        {
            // The timeout is checked only when isDone is read, as Wait does each frame: with
            // timeout 10 started at 3.0s, a read at 13.1s disposes the request.
            if (!mTimedOut && !mWWW.isDone && Time.realtimeSinceStartup - mStartTime > mTimeout)
            {
                mTimedOut = true;
                mWWW.Dispose();
            }
            return mTimedOut || mWWW.isDone;
        }
    }

    public float progress
    {
        get { return mWWW.progress; }
    }

    public string error
    {
        get { return mTimedOut ? "timeout" : mWWW.error; }
    }

    /// <summary>
    /// 完成的请求，超时为null
    /// </summary>
    public WWW www
    {
        get { return mTimedOut || !mWWW.isDone ? null : mWWW; }
    }
}
