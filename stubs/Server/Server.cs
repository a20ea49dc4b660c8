// Stand-in for the game's config and download server: serves a folder over HTTP on 127.0.0.1. NAME.lzma
// answers with NAME from the folder, packed as the lzma plug-in reads it. Query strings are ignored.
// Usage: Server [folder] [port]; the sample folder www is beside the program.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SharpCompress.Compressors.LZMA;

public class Server
{
    public const int DefaultPort = 18080;

    private readonly HttpListener mListener = new HttpListener();
    private readonly string mFolder;

    public Server(string folder, int port)
    {
        mFolder = folder;
        mListener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        mListener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await mListener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = Path.Combine(mFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
        byte[] body = null;
        if (File.Exists(path))
            body = File.ReadAllBytes(path);
        else if (path.EndsWith(".lzma") && File.Exists(path.Substring(0, path.Length - 5)))
            body = Pack(File.ReadAllBytes(path.Substring(0, path.Length - 5)));

        if (body == null)
        {
            context.Response.StatusCode = 404;
        }
        else
        {
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
        context.Response.Close();
    }

    // 5 property bytes, the 8-byte size, the LZMA data, then the size again in 4 bytes.
    public static byte[] Pack(byte[] data)
    {
        MemoryStream packed = new MemoryStream();
        byte[] properties;
        MemoryStream body = new MemoryStream();
        using (LzmaStream encoder = new LzmaStream(new LzmaEncoderProperties(), false, body))
        {
            encoder.Write(data, 0, data.Length);
            properties = encoder.Properties;
        }
        packed.Write(properties, 0, 5);
        packed.Write(BitConverter.GetBytes((long)data.Length), 0, 8);
        byte[] compressed = body.ToArray();
        packed.Write(compressed, 0, compressed.Length);
        packed.Write(BitConverter.GetBytes(data.Length), 0, 4);
        return packed.ToArray();
    }

    public void Stop()
    {
        mListener.Close();
    }

    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "www");
        int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
        new Server(folder, port);
        Console.WriteLine("Serving {0} on http://127.0.0.1:{1}/", Path.GetFullPath(folder), port);
        Thread.Sleep(Timeout.Infinite);
    }
}
