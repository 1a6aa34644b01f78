/*
 * Tests the app-info model and its XML round trip, the update check and update launch in
 * UpdateChecker, and the registration modes of ServiceLocator. The update tests work in a
 * temporary folder: a TestSetup points at a published folder that holds the app info, and the
 * installed copy sits in the install folder under the same SetupInfo name.
 */
using System.Xml;
using Nordaria.Core.Apps;
using Nordaria.Core.Common;
using Nordaria.Core.Data;

namespace Nordaria.Tests;

public class AppsTests
{
    /// <summary>
    /// Builds an app info from (Id, Version) pairs. The same helper builds both the published and
    /// the installed info, so only versions and component sets differ between them.
    /// </summary>
    private static AppInfo Published(params (string Id, string Version)[] components) => new()
    {
        Name = "Demo",
        InstallDir = @"C:\Program Files\Demo",
        Components = components.Select(c => new AppComponent { Id = c.Id, Version = c.Version }).ToList()
    };

    [Fact]
    public void AppInfoSurvivesXmlWithEveryField()
    {
        var info = Published();
        info.Components.Add(new AppComponent
        {
            Id = "app", Name = "App", Exe = "app.exe", Version = "1.2", Description = "The app",
            Shortcut = "Demo", Path = "bin", DownloadUri = "https://example.invalid/app.zip"
        });
        info.Components.Add(new AppComponent { Id = "svc", Name = "Service", IsService = true });

        var copy = info.SerializeXml().DeserializeXml<AppInfo>();

        Assert.Equal((info.Name, info.InstallDir), (copy.Name, copy.InstallDir));
        // Joining every field into one string lets a single assertion compare all components field
        // by field.
        string Fields(AppComponent c) =>
            string.Join("|", c.Id, c.Name, c.Exe, c.Version, c.Description, c.Shortcut, c.Path, c.DownloadUri, c.IsService);
        Assert.Equal(info.Components.Select(Fields), copy.Components.Select(Fields));
        Assert.True(copy.HasService);
        // Only the second component is a service, so removing it turns HasService false.
        copy.Components.RemoveAt(1);
        Assert.False(copy.HasService);
    }

    [Fact]
    public async Task CheckForUpdateComparesTheInstalledWithThePublishedAppInfo()
    {
        using var dir = new TempDir();
        Directory.CreateDirectory(dir["installed"]);
        Directory.CreateDirectory(dir["published"]);
        var setup = new TestSetup(dir["published"]);
        Published(("a", "1"), ("b", "1")).SerializeXml().CreateOrOverwrite(setup.SetupInfoPath());
        string installed = Path.Combine(dir["installed"], setup.SetupInfo);

        // The cases run in this order: no installed info yet, equal versions, component b
        // installed at an older version, and component b not installed at all. Only the last two
        // report an update.
        Assert.False(await UpdateChecker.CheckForUpdateAsync(dir["installed"], setup));
        Published(("a", "1"), ("b", "1")).SerializeXml().CreateOrOverwrite(installed);
        Assert.False(await UpdateChecker.CheckForUpdateAsync(dir["installed"], setup));
        Published(("a", "1"), ("b", "0")).SerializeXml().CreateOrOverwrite(installed);
        Assert.True(await UpdateChecker.CheckForUpdateAsync(dir["installed"], setup));
        Published(("a", "1")).SerializeXml().CreateOrOverwrite(installed);
        Assert.True(await UpdateChecker.CheckForUpdateAsync(dir["installed"], setup));
    }

    [Fact]
    public async Task UpdateWritesTheUpdateInfoAndStartsTheInstaller()
    {
        using var dir = new TempDir();
        Directory.CreateDirectory(dir["install dir"]);
        Directory.CreateDirectory(dir["published"]);
        // The installer gets a unique name because the file of that name in the temp folder is
        // deleted at the end of the test.
        var setup = new TestSetup(dir["published"], $"installer-{Guid.NewGuid():N}.sh");
        Published(("a", "2")).SerializeXml().CreateOrOverwrite(setup.SetupInfoPath());
        string record = dir["args.txt"];
        // The script writes each argument followed by '|' to a temporary file and then renames it,
        // so the polling wait never reads a half-written record.
        File.WriteAllText(setup.InstallerPath(), $"#!/bin/sh\nprintf '%s|' \"$@\" > {record}.tmp && mv {record}.tmp {record}\n");
        File.SetUnixFileMode(setup.InstallerPath(), (UnixFileMode)0b111_101_101);

        Assert.True(await UpdateChecker.UpdateAsync(dir["install dir"], setup));

        string updateFile = Path.Combine(dir["install dir"], "update.xml");
        Assert.Equal(dir["install dir"], new XmlDocument().LoadFromFile(updateFile).DeserializeXml<AppInfo>().InstallDir);
        await Wait.ForFileAsync(record);
        // The installer receives 3 and the path of the update.xml written into the install folder,
        // the same argument form the Extractor's update run takes.
        Assert.Equal($"3|{updateFile}|", File.ReadAllText(record));
        File.Delete(Path.Combine(Path.GetTempPath(), setup.Installer));
        Assert.False(await UpdateChecker.UpdateAsync(dir["install dir"], setup with { Installer = "missing.sh" }));
        // An argument containing a space is quoted, and empty and null arguments are dropped.
        Assert.Equal("\"a b\" c", AppHelper.EncodeCommandLineArgs(["a b", "", null, "c"]));
    }

    private interface IGreeter
    {
        string Greet();
    }

    private class Greeter : IGreeter
    {
        public string Greet() => "hi";
    }

    [Fact]
    public void ServiceLocatorResolvesFactoriesAndSingletons()
    {
        ServiceLocator.Add<IGreeter, Greeter>();
        Assert.True(ServiceLocator.HasService<IGreeter>());
        // Add registers a type to construct, so each Resolve gives a new instance. The
        // AddSingleton that follows replaces that registration and hands out one shared instance.
        Assert.NotSame(ServiceLocator.Resolve<IGreeter>(), ServiceLocator.Resolve<IGreeter>());

        ServiceLocator.AddSingleton<IGreeter>(() => new Greeter());
        Assert.Same(ServiceLocator.Resolve<IGreeter>(), ServiceLocator.Resolve<IGreeter>());

        // An unregistered type throws ApplicationException. When false is passed, the call throws
        // a plain Exception instead.
        Assert.Throws<ApplicationException>(() => ServiceLocator.Resolve<Greeter>());
        Assert.False(ServiceLocator.HasService<Greeter>(false));
        Assert.Throws<Exception>(() => ServiceLocator.Resolve<Greeter>(false));
    }
}
