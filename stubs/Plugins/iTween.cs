// Stand-in for the iTween plug-in: ValueTo tweens a value linearly over "time" seconds and sends it to the
// target as "onupdate" each frame, then "oncomplete" with "oncompleteparams"; CallBackLater sends only
// "oncomplete". Keys are case-insensitive.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear
    }

    private Hashtable mArgs;
    private float mElapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().mArgs = args;
    }

    public static void CallBackLater(GameObject target, Hashtable args)
    {
        ValueTo(target, args);
    }

    void Update()
    {
        mElapsed += Time.deltaTime;
        float time = Convert.ToSingle(mArgs["time"]);
        float t = time > 0 ? Math.Min(mElapsed / time, 1f) : 1f;
        if (mArgs.ContainsKey("onupdate"))
        {
            float from = Convert.ToSingle(mArgs["from"]);
            float to = Convert.ToSingle(mArgs["to"]);
            gameObject.SendMessage((string)mArgs["onupdate"], from + (to - from) * t);
        }
        if (t < 1f)
            return;
        if (mArgs.ContainsKey("oncomplete"))
            gameObject.SendMessage((string)mArgs["oncomplete"], mArgs["oncompleteparams"]);
        Destroy(this);
    }
}
