// Stand-in for the Unity engine: the application, device, log and resource calls of the game's code.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Answers Unity's application and device queries from the host system or with fixed values,
    /// and loads Resources from plain files.
    /// </summary>
    public enum RuntimePlatform
    {
        LinuxPlayer,
        WindowsPlayer,
        OSXPlayer
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        public static string identifier
        {
            get { return "com.example.game"; }
        }

        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Engine.persistentDataPath).FullName; }
        }

        public static void Quit()
        {
            Engine.quit = true;
        }

        // No browser here: the address is printed.
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class QualitySettings
    {
        public static string[] names
        {
            get { return new string[] { "Default" }; }
        }

        public static int GetQualityLevel()
        {
            return 0;
        }
    }

    /// <summary>
    /// A fixed size here; Unity reports the actual screen or window.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize
        {
            // Bytes shifted right by 20 give mebibytes, so 8589934592 gives 8192; this is memory
            // available to the .NET garbage collector, where Unity reports the device's RAM.
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); }
        }

        // No graphics device here.
        public static int graphicsMemorySize
        {
            get { return 0; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    // Assets are files under Engine.resourcesPath: a .prefab lists the components of a GameObject, one
    // type name a line; any other file is a TextAsset.
    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(Engine.resourcesPath, Path.GetDirectoryName(path));
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0)
                return null;
            if (Path.GetExtension(files[0]) != ".prefab")
                return new TextAsset(File.ReadAllBytes(files[0])) { name = Path.GetFileName(path) };

            GameObject prefab = new GameObject(Path.GetFileName(path));
            prefab.SetActive(false);
            Engine.objects.Remove(prefab);
            foreach (string line in File.ReadAllLines(files[0]))
            {
                if (line.Trim().Length == 0)
                    continue;
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(line.Trim());
                    if (type != null)
                    {
                        prefab.AddComponent(type);
                        break;
                    }
                }
            }
            return prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        /// <summary>
        /// Empty here; Unity frees the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
