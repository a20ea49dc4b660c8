// Stand-in for the Unity engine: its frame loop, coroutines and clock. Engine is this stand-in's own
// (not Unity API): the player runs the frames with it, and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Each Frame stamps Time, calls Start on every awake script of an active object not yet
    /// started (a Start returning IEnumerator becomes a coroutine), then Update on the started
    /// ones, steps each coroutine at most once, then removes what Destroy queued. Scripts woken
    /// mid-frame start on the next one, and a coroutine started during the frame has already taken
    /// that frame's step. Run and RunUntil repeat Frame; Reset empties the lists.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static int frameCount;
        internal static bool quit;

        // Where Application.persistentDataPath and Resources point.
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Runs frames until Application.Quit, then destroys the scene as Unity does on quitting.
        public static void Run()
        {
            while (!quit)
                Frame();
            foreach (GameObject go in objects.ToArray())
                Remove(go);
        }

        // Runs frames until the condition holds, Application.Quit or the time is up.
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (!condition() && !quit && Time.realtimeSinceStartup < end)
                Frame();
            return condition();
        }

        // An empty scene, as if the program had started anew.
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            quit = false;
        }

        static void Frame()
        {
            float start = Time.realtimeSinceStartup;
            Time.deltaTime = start - Time.time;
            Time.time = start;
            frameCount++;

            foreach (MonoBehaviour mb in Live())
            {
                if (mb.started || mb.destroyed)
                    continue;
                mb.started = true;
                IEnumerator routine = Send(mb, "Start") as IEnumerator;
                if (routine != null)
                    mb.StartCoroutine(routine);
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.started && !mb.destroyed)
                    Send(mb, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.Step())
                    coroutines.Remove(c);
            }
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                Remove(o);
            }

            // With no target this caps at 60 frames a second, where Unity's desktop default of -1
            // sets no cap; at 30, a frame begun at 1.000s and done at 1.010s sleeps 23 ms.
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            int wait = (int)((start + 1f / fps - Time.realtimeSinceStartup) * 1000);
            if (wait > 0)
                Thread.Sleep(wait);
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour && ((MonoBehaviour)c).awake)
                        live.Add((MonoBehaviour)c);
                }
            }
            return live;
        }

        static void Remove(Object o)
        {
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform)
                    Remove(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    Remove(c);
                go.transform.parent = null;
                objects.Remove(go);
                return;
            }
            Component comp = o as Component;
            if (comp == null || !comp.gameObject.components.Remove(comp))
                return;
            MonoBehaviour mb = comp as MonoBehaviour;
            if (mb != null)
            {
                mb.destroyed = true;
                if (mb.awake)
                    Send(mb, "OnDestroy");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                        return m;
                }
            }
            return null;
        }

        // Calls a script's method by name, as Unity calls its messages; what it throws is logged.
        internal static object Send(object target, string name, object value = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour mOwner;
        private readonly IEnumerator mRoutine;
        private Func<bool> mWait;
        private int mFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mRoutine = routine;
        }

        // Goes on to the next yield once what it waits for is over; false when it has ended.
        internal bool Step()
        {
            // Only destruction ends a coroutine here; Unity also stops a script's coroutines when
            // its GameObject is deactivated.
            if (mOwner.destroyed)
                done = true;
            if (done)
                return false;
            if (mFrame == Engine.frameCount || (mWait != null && !mWait()))
                return true;
            mFrame = Engine.frameCount;
            bool more = false;
            try
            {
                more = mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            if (!more)
            {
                done = true;
                return false;
            }
            object current = mRoutine.Current;
            mWait = null;
            if (current is WaitForSeconds)
            {
                float until = Time.time + ((WaitForSeconds)current).seconds;
                mWait = () => Time.time >= until;
            }
            else if (current is Coroutine)
            {
                Coroutine c = (Coroutine)current;
                mWait = () => c.done;
            }
            else if (current is IEnumerator)
            {
                Coroutine c = mOwner.StartCoroutine((IEnumerator)current);
                mWait = () => c.done;
            }
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)Engine.clock.Elapsed.TotalSeconds; }
        }
    }
}
