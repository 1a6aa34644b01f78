/*
 * Routes process startup by command-line arguments. With none, it opens the interactive setup
 * window. Otherwise the first argument, parsed as an integer StartupMode, selects either package
 * building, which ends the application with the builder's exit code, or the progress window for
 * install, update or uninstall.
 */
using System.Net;
using System.Windows;
using Installer.Model;
using Installer.View;
using Nordaria.Core.Apps;

namespace Installer;

public class InstallerApp
{
    public static void Start(Application app, StartupEventArgs e)
    {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        if (e.Args.Length == 0)
        {
            new SetupView().Show();
            return;
        }
        var startupType = (StartupMode)int.Parse(e.Args[0]);
        switch (startupType)
        {
            case StartupMode.BuildPackage:
                var exitCode = new PackageBuilder().BuildPackage(e.Args);
                app.Shutdown(exitCode);
                return;
            case StartupMode.Install:
            case StartupMode.Update:
            case StartupMode.Uninstall:
                new InstallerView(new Extractor(e.Args)).Show();
                break;
        }
    }
}
