/*
 * Tests the installer side: the package builder, the setup view model, and the Extractor runs for
 * setup, update and uninstall. The Extractor's first argument picks the run: 2 as prepared by the
 * setup view model, 3 for an update file and 4 for uninstalling. Packages come from a zip built
 * here, fetched either by a file URI or from a FileServer over HTTP.
 */
using System.ComponentModel;
using System.IO.Compression;
using System.Xml;
using Installer.Model;
using Installer.ViewModel;
using Nordaria.Core.Apps;
using Nordaria.Core.Common;
using Nordaria.Core.Data;

namespace Nordaria.Tests;

public class InstallerTests
{
    /// <summary>
    /// Creates one component per download URI, each with its own Path (app0, app1 and so on), so
    /// each component unpacks into its own subfolder of the install folder.
    /// </summary>
    private static AppInfo NewAppInfo(string installDir, params string[] downloadUris) => new()
    {
        Name = "Demo",
        InstallDir = installDir,
        Components = downloadUris.Select((uri, i) => new AppComponent
        {
            Id = $"c{i}", Name = $"Component {i}", Exe = "run.sh", Version = "1.0", Path = $"app{i}",
            Shortcut = $"Demo {i}", DownloadUri = uri
        }).ToList()
    };

    /// <summary>
    /// A zip with an executable script that leaves started.txt beside itself when it runs.
    /// </summary>
    private static string MakeZip(TempDir dir)
    {
        Directory.CreateDirectory(dir["pkg"]);
        string script = Path.Combine(dir["pkg"], "run.sh");
        File.WriteAllText(script, "#!/bin/sh\ntouch \"$(dirname \"$0\")/started.txt\"\n");
        File.SetUnixFileMode(script, (UnixFileMode)0b111_101_101);
        File.WriteAllText(Path.Combine(dir["pkg"], "readme.txt"), "hello");
        // The empty nested folder checks that extraction recreates directories that hold no files.
        Directory.CreateDirectory(Path.Combine(dir["pkg"], "lib", "empty"));
        File.WriteAllText(Path.Combine(dir["pkg"], "lib", "readme.txt"), "nested");
        // The zip entries are relative to pkg and leave out the folder itself, so run.sh sits at
        // the root of the archive.
        ZipFile.CreateFromDirectory(dir["pkg"], dir["app.zip"]);
        return dir["app.zip"];
    }

    [Fact]
    public void BuildPackageStampsTheVersionAndFailsOnAMissingNode()
    {
        using var dir = new TempDir();
        string file = dir["package.xml"];
        File.WriteAllText(file, "<AppInfo><Version>1.0</Version></AppInfo>");

        // When a node exists at the XPath, the value is written into the file and 0 is returned.
        // With no such node, 1 is returned and the file is left unchanged.
        Assert.Equal(0, new PackageBuilder().BuildPackage(["1", "1", file, "/AppInfo/Version", "2.5"]));
        Assert.Equal("2.5", new XmlDocument().LoadFromFile(file).SelectSingleNode("/AppInfo/Version")!.InnerText);

        string before = File.ReadAllText(file);
        Assert.Equal(1, new PackageBuilder().BuildPackage(["1", "1", file, "/AppInfo/Missing", "3.0"]));
        Assert.Equal(before, File.ReadAllText(file));
    }

    [Fact]
    public async Task SetupDownloadsTheAppInfoAndPreparesTheInstallation()
    {
        using var dir = new TempDir();
        Directory.CreateDirectory(dir["published"]);
        NewAppInfo(dir["default"], "http://127.0.0.1/a.zip", "http://127.0.0.1/b.zip").SerializeXml()
            .CreateOrOverwrite(Path.Combine(dir["published"], "cloudinfo.xml"));
        using var server = new FileServer(dir["published"]);
        // The setup reads its app info from the test server, whose root holds cloudinfo.xml.
        ServiceLocator.AddSingleton<ISetup>(new TestSetup(server.Url));

        var viewModel = new SetupViewModel();
        var changed = new List<string>();
        viewModel.PropertyChanged += (o, e) => changed.Add(e.PropertyName!);
        await viewModel.DownloadSetupInfos();
        Assert.Equal("Demo installieren", viewModel.Title);
        Assert.Equal(dir["default"], viewModel.InstallDirectory);
        // Loading the info raises one change for Title and then one for InstallDirectory. The
        // title is the app name followed by "installieren".
        Assert.Equal(["Title", "InstallDirectory"], changed);

        viewModel.InstallDirectory = dir["target"];
        viewModel.CreateDesktopShortcut = false;
        string[] args = viewModel.PrepareInstallation();
        string installFile = Path.Combine(dir["target"], "cloudinfo.xml");
        // These are the arguments for run 2. The first two are the mode and the path of the app
        // info inside the chosen target folder.
        Assert.Equal(["2", installFile, "0", "1", null], args);

        new Extractor(args);
        var written = new XmlDocument().LoadFromFile(installFile).DeserializeXml<AppInfo>();
        // The written info carries the chosen folder, not the published default.
        Assert.Equal(dir["target"], written.InstallDir);
        Assert.Equal(2, written.Components.Count);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task UpdateExtractsLaunchesAndKeepsTheAppInfo(bool overHttp)
    {
        using var dir = new TempDir();
        string zip = MakeZip(dir);
        using var server = new FileServer(dir.Path);
        // The same package is fetched either over HTTP or from a file URI. Only the HTTP path
        // reports progress with the Download state.
        string uri = overHttp ? server.Url + "app.zip" : new Uri(zip).AbsoluteUri;
        string updateFile = dir["update.xml"];
        NewAppInfo(dir["install"], uri).SerializeXml().CreateOrOverwrite(updateFile);
        ServiceLocator.AddSingleton<ISetup>(new TestSetup(dir.Path));

        var extractor = new Extractor(["3", updateFile]);
        var progress = new List<ProgressChangedEventArgs>();
        extractor.ProgressChanged += (o, e) => progress.Add(e);
        await extractor.RunAsync();

        string appDir = Path.Combine(dir["install"], "app0");
        Assert.Equal("hello", File.ReadAllText(Path.Combine(appDir, "readme.txt")));
        Assert.Equal("nested", File.ReadAllText(Path.Combine(appDir, "lib", "readme.txt")));
        Assert.True(Directory.Exists(Path.Combine(appDir, "lib", "empty")));
        // The component's Exe is started after extraction. Its script creates started.txt in a
        // separate process, so the test polls for that file.
        await Wait.ForFileAsync(Path.Combine(appDir, "started.txt"));
        Assert.Equal(100, progress.Last().ProgressPercentage);
        Assert.Equal(overHttp, progress.Any(p => (string)p.UserState! == "Download"));
        // After the update, the update file is gone, the install folder holds cloudinfo.xml with
        // the original download URI, and a local source zip is not removed.
        Assert.False(File.Exists(updateFile));
        Assert.Equal(uri, new XmlDocument().LoadFromFile(Path.Combine(dir["install"], "cloudinfo.xml"))
            .DeserializeXml<AppInfo>().Components[0].DownloadUri);
        Assert.True(File.Exists(zip));
    }

    [Fact]
    public async Task UninstallEmptiesOnlyTheInstallFolder()
    {
        using var dir = new TempDir();
        Directory.CreateDirectory(Path.Combine(dir["install"], "app0", "sub"));
        File.WriteAllText(Path.Combine(dir["install"], "app0", "sub", "a.txt"), "a");
        File.WriteAllText(Path.Combine(dir["install"], "b.txt"), "b");
        File.WriteAllText(dir["outside.txt"], "c");
        string appInfoFile = dir["appinfo.xml"];
        NewAppInfo(dir["install"], "file:///none.zip").SerializeXml().CreateOrOverwrite(appInfoFile);

        // The package URI points at no file, and uninstalling runs without it.
        await new Extractor(["4", appInfoFile]).RunAsync();

        // The install folder remains but is emptied. A file beside it and the app info file
        // outside it are untouched.
        Assert.Empty(Directory.GetFileSystemEntries(dir["install"]));
        Assert.True(File.Exists(dir["outside.txt"]));
        Assert.True(File.Exists(appInfoFile));
    }
}
