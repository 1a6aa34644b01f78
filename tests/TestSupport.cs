/*
 * Shared test fixtures: a setup record with a fixed app-info file name, a fixed hardware identity,
 * a temporary folder that deletes itself, a small HTTP file server on the loopback address, and a
 * polling wait for files written by other processes.
 */
using System.Net;
using System.Net.Sockets;
using Nordaria.Core.Apps;
using Nordaria.Core.Common;

// Tests share the static ServiceLocator, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nordaria.Tests;

public record TestSetup(string ResourceLocation, string Installer = "installer.sh") : ISetup
{
    public string SetupInfo => "cloudinfo.xml";
}

public class TestHardware : IHardware
{
    public string HardwareId => "device-1";
    public string DeviceModel => "test";
}

/// <summary>
/// A temporary folder that is removed on dispose.
/// </summary>
public sealed class TempDir : IDisposable
{
    /// <summary>
    /// Each instance gets a new, uniquely named folder under the system temp folder.
    /// </summary>
    public string Path { get; } = Directory.CreateTempSubdirectory("nordaria").FullName;

    /// <summary>
    /// This only combines the path; it creates nothing.
    /// </summary>
    public string this[string name] => System.IO.Path.Combine(Path, name);

    public void Dispose() => Directory.Delete(Path, true);
}

/// <summary>
/// Serves the files of a folder on 127.0.0.1.
/// </summary>
public sealed class FileServer : IDisposable
{
    private readonly HttpListener m_Listener = new();

    public string Url { get; }

    public FileServer(string folder)
    {
        // Port 0 lets the system pick a free port. The probe is then stopped so the HTTP listener
        // can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        m_Listener.Prefixes.Add(Url);
        m_Listener.Start();
        _ = Task.Run(async () =>
        {
            // Dispose closes the listener, which makes the pending GetContextAsync fail and ends
            // this discarded task.
            while (m_Listener.IsListening)
            {
                var context = await m_Listener.GetContextAsync();
                // The leading slash is trimmed so the request path is combined under the folder
                // instead of replacing it as a rooted path.
                string file = System.IO.Path.Combine(folder, context.Request.Url!.AbsolutePath.TrimStart('/'));
                if (File.Exists(file))
                {
                    byte[] bytes = await File.ReadAllBytesAsync(file);
                    context.Response.ContentLength64 = bytes.Length;
                    await context.Response.OutputStream.WriteAsync(bytes);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        });
    }

    public void Dispose() => m_Listener.Close();
}

public static class Wait
{
    public static async Task ForFileAsync(string path)
    {
        // Polls up to 100 times at 100 ms, about ten seconds in all, then fails with the path as
        // the message.
        for (int i = 0; i < 100 && !File.Exists(path); i++)
            await Task.Delay(100);
        Assert.True(File.Exists(path), path);
    }
}
