/*
 * Carries out an install, update or uninstall described by an AppInfo XML file whose path arrives
 * as the second argument. RunAsync dispatches on the startup mode. When the AppInfo declares a
 * service and the process lacks administrator rights, each path first relaunches the executable
 * elevated with the same arguments. Install and update take each component's zip (a local file URI
 * is used in place; a remote one is downloaded to a temporary file and deleted afterwards), unpack
 * it under the install directory, and then register and start services or, on install, create
 * shortcuts. Progress goes out through ProgressChanged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Xml;
using Nordaria.Core.Apps;
using Nordaria.Core.Common;
using Nordaria.Core.Data;

namespace Installer.Model;

public class Extractor : IRunnable
{
    /// <summary>
    /// Kept as received so RestartAsAdministrator can hand the same arguments to the elevated
    /// process.
    /// </summary>
    private string[] m_Args;
    private readonly StartupMode m_StartupType;
    private readonly AppInfo m_AppInfo;
    private readonly string m_AppInfoFile;
    /// <summary>
    /// Both flags are read only in Install mode, from the third and fourth arguments, where any
    /// nonzero integer means true; in other modes they stay false.
    /// </summary>
    private readonly bool m_CreateDesktopShortcut;
    private readonly bool m_LaunchAfterExtraction;
    public event ProgressChangedEventHandler ProgressChanged;

    public Extractor(string[] args)
    {
        if (args.Length < 2)
            throw new NotSupportedException();

        m_Args = args;
        m_StartupType = (StartupMode)int.Parse(args[0]);
        m_AppInfoFile = args[1];
        m_AppInfo = new XmlDocument()
            .LoadFromFile(m_AppInfoFile)
            .DeserializeXml<AppInfo>();
        if (m_StartupType == StartupMode.Install)
        {
            m_CreateDesktopShortcut = int.Parse(args[2]) != 0;
            m_LaunchAfterExtraction = int.Parse(args[3]) != 0;
        }
    }

    public async Task RunAsync()
    {
        // A mode value outside these three does nothing, so the returned task completes at once.
        switch (m_StartupType)
        {
            case StartupMode.Install:
                await InstallAsync();
                break;
            case StartupMode.Update:
                await UpdateAsync();
                break;
            case StartupMode.Uninstall:
                await UninstallAsync();
                break;
        }
    }

    private async Task InstallAsync()
    {
        // Elevation is requested only when a service must be managed; the relaunched process
        // repeats the whole install, and this instance returns without touching any component.
        if(m_AppInfo.HasService)
        {
            if (!IsRunningAsAdministrator())
            {
                RestartAsAdministrator();
                return;
            }
        }

        foreach (var component in m_AppInfo.Components)
        {
            // An existing service of the same name is stopped and deleted before extraction, so
            // its executable is no longer running while its files are replaced.
            if (component.IsService)
                ServiceManager.Find(component.Name)?.Uninstall();
            var uri = new Uri(component.DownloadUri);
            string zipFile;
            if(uri.IsFile)
                zipFile = uri.LocalPath;
            else
                zipFile = await DownloadAsync(uri);
            // Path is relative to the install directory and Exe relative to that folder, for
            // example InstallDir C:\Apps\Tool with Path bin and Exe tool.exe gives
            // C:\Apps\Tool\bin\tool.exe.
            var extractDir = Path.Combine(m_AppInfo.InstallDir, component.Path);
            var exeFile = Path.Combine(extractDir, component.Exe);
            try
            {
                await ExtractAsync(zipFile, extractDir);
            }
            finally
            {
                // The temporary download is removed even when extraction throws, while a local
                // archive is left untouched.
                if(!uri.IsFile)
                    File.Delete(zipFile);
            }
            // Create registers the extracted executable for automatic start, and Start waits until
            // the service reports Running.
            if (component.IsService)
                ServiceManager.Create(component.Name, exeFile, component.Description)
                    ?.Start();
            else
            {
                // Passing null arguments gives a plain launcher shortcut inside the install
                // directory.
                CreateShortcut(m_AppInfo.InstallDir, component.Shortcut, exeFile, null);
                if (m_CreateDesktopShortcut)
                    CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), component.Shortcut, exeFile);
                var uninstallShortcut = $"{component.Shortcut} Uninstall";
                // The uninstall shortcut targets the same component executable, passing the
                // Uninstall mode number and this AppInfo file path as its arguments.
                var args = new[] { ((int)StartupMode.Uninstall).ToString(),  m_AppInfoFile};
                CreateShortcut(m_AppInfo.InstallDir, uninstallShortcut, exeFile, args);
                if (m_LaunchAfterExtraction)
                    Process.Start(exeFile);
            }
        }
    }

    /// <summary>
    /// Uses the same per-component steps as installing, but creates no shortcuts and launches every
    /// non-service executable afterwards.
    /// </summary>
    private async Task UpdateAsync()
    {
        if (m_AppInfo.HasService)
        {
            if (!IsRunningAsAdministrator())
            {
                RestartAsAdministrator();
                return;
            }
        }
        foreach (var component in m_AppInfo.Components)
        {
            if(component.IsService)
                ServiceManager.Find(component.Name)?.Uninstall();
            var uri = new Uri(component.DownloadUri);
            var zipFile = uri.IsFile ? uri.LocalPath : await DownloadAsync(uri);
            var extractDir = Path.Combine(m_AppInfo.InstallDir, component.Path);
            var exeFile = Path.Combine(extractDir, component.Exe);
            try
            {
                await ExtractAsync(zipFile, extractDir);
            }
            finally
            {
                if (!uri.IsFile)
                    File.Delete(zipFile);
            }
            if (component.IsService)
                ServiceManager.Create(component.Name, exeFile, component.Description)
                    ?.Start();
            else
                Process.Start(exeFile);
        }

        //Das letzte Setup-Info setzen
        var setup = ServiceLocator.Resolve<ISetup>(true);
        // The AppInfo used for this update overwrites the setup-info file in the install
        // directory, so later runs that read that path see the updated components.
        File.Move(m_AppInfoFile, Path.Combine(m_AppInfo.InstallDir, setup.SetupInfo), true);
    }

    private async Task UninstallAsync()
    {
        if (m_AppInfo.HasService)
        {
            if (!IsRunningAsAdministrator())
            {
                RestartAsAdministrator();
                return;
            }
        }
        // Uninstall reports one fixed 50 percent step, and the awaited delay gives the window a
        // chance to show it before the blocking deletions.
        OnProgressChanged(50, "Deinstalliere");
        await Task.Delay(5);
        foreach (var component in m_AppInfo.Components)
        {
            // For non-service components only the desktop shortcut is removed here, because the
            // install-directory shortcuts go with the directory contents below.
            if (component.IsService)
                ServiceManager.Find(component.Name)?.Uninstall();
            else
                DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), component.Shortcut);
        }
        // The install directory itself remains; only its files and, recursively, its
        // subdirectories are deleted.
        foreach (var file in Directory.GetFiles(m_AppInfo.InstallDir))
        {
            File.Delete(file);
        }
        foreach (var dir in Directory.GetDirectories(m_AppInfo.InstallDir))
        {
            Directory.Delete(dir, true);
        }
    }

    private async Task DownloadFileAsync(Uri source, string filePath)
    {
        using (var client = new HttpClient())
        {
            using (var response = await client.GetAsync(source, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                using (var contentStream = await response.Content.ReadAsStreamAsync())
                {
                    // Den Inhalt auf die Festplatte schreiben (asynchron!)
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        await contentStream.CopyToAsync(fileStream);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Streams the response into a new temporary file whose path is returned for the caller to
    /// delete. Redirects are followed, and receive progress is reported as "Download".
    /// </summary>
    private async Task<string> DownloadAsync(Uri uri)
    {
        var tempFile = Path.GetTempFileName();
        using var ph = new ProgressMessageHandler(new HttpClientHandler
        {
            AllowAutoRedirect = true
        });
        ph.HttpReceiveProgress += (o, e) =>
        {
            OnProgressChanged(e.ProgressPercentage, "Download");
        };
        using var client = new HttpClient(ph);
        using var dst = File.OpenWrite(tempFile);
        using var src = await client.GetStreamAsync(uri);
        await src.CopyToAsync(dst);
        return tempFile;
    }

    private async Task ExtractAsync(string archivLocation, string extractLocation)
    {
        if (!Directory.Exists(extractLocation))
            Directory.CreateDirectory(extractLocation);
        using var zip = ZipFile.OpenRead(archivLocation);
        var count = 0;
        int total = zip.Entries.Count;
        foreach (var item in zip.Entries)
        {
            // Progress is the share of entries reached, in whole percent: with 4 entries it
            // reports 25, 50, 75 and 100. An empty archive never enters the loop, so no division
            // by zero occurs.
            OnProgressChanged(((++count) * 100) / total, item.Name);
            // Each entry is written on a thread-pool thread, yet entries are still handled one
            // after another.
            await Task.Run(() => UnzipFile(item, extractLocation));
        }
    }

    private void UnzipFile(ZipArchiveEntry entry, string extractLocation)
    {
        // Appending a separator before normalising makes the prefix test reject sibling folders,
        // so C:\App2\x does not pass as inside C:\App.
        var root = Path.GetFullPath(extractLocation + Path.DirectorySeparatorChar);
        var target = Path.GetFullPath(Path.Combine(root, entry.FullName));
        if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            throw new IOException($"{entry.FullName} liegt ausserhalb von {extractLocation}");
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        // Entries with an empty Name are directory entries, so for them only the folder is
        // created.
        if (entry.Name.Length > 0)
            entry.ExtractToFile(target, true);
    }

    private void CreateShortcut(string shortcutPath, string shortcutName, string targetFileLocation, string[] args = null)
    {
        // Writes a .lnk file through the shell link COM object; the description equals the name,
        // and arguments are joined into one encoded command line only when some are given.
        string shortcutLocation = Path.Combine(shortcutPath, shortcutName + ".lnk");
        IShellLink link = (IShellLink)new ShellLink();
        link.SetDescription(shortcutName);
        link.SetPath(targetFileLocation);
        if (args != null && args.Length > 0)
            link.SetArguments(AppHelper.EncodeCommandLineArgs(args));

        var file = (System.Runtime.InteropServices.ComTypes.IPersistFile)link;
        file.Save(shortcutLocation, false);
    }

    private void DeleteShortcut(string shortcutPath, string shortcutName)
    {
        string shortcutLocation = Path.Combine(shortcutPath, shortcutName + ".lnk");
        if (File.Exists(shortcutLocation))
            File.Delete(shortcutLocation);
    }

    /// <summary>
    /// Raised synchronously on whatever thread reports progress; the percentage travels as
    /// ProgressPercentage and the text as UserState.
    /// </summary>
    private void OnProgressChanged(int percentage, string description)
    {
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percentage, description));
    }

    private bool IsRunningAsAdministrator()
    {
        var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>
    /// Starts the single-file executable again with the original arguments and the runas verb,
    /// which asks the shell for elevation. If the start throws, for example because elevation is
    /// declined, the exception is swallowed.
    /// </summary>
    private void RestartAsAdministrator()
    {
        try
        {
            var psi = new ProcessStartInfo
            {
                FileName = Constants.SingleExecutableAssemblyPath,
                Arguments = AppHelper.EncodeCommandLineArgs(m_Args),
                UseShellExecute = true,
                Verb = "runas"
            };
            Process.Start(psi);
        }
        catch { }
    }

}
