using System;
using System.IO;
using System.Windows;
using Nordaria.Core.Apps;
using Nordaria.Core.Common;
using Nordaria.Core.Extensions;

namespace Installer;

public partial class App : Application
{
    private void Application_Startup(object sender, StartupEventArgs e)
    {
        // The services installer runs under its own file name; every other name installs the cloud storage.
        ISetup setup = new ServicesSetup();
        if (!Path.GetFileName(Environment.ProcessPath).CaseInsensitiveMatch(setup.Installer))
            setup = new CloudStorageSetup();
        ServiceLocator.AddSingleton(setup);
        InstallerApp.Start(this, e);
    }
}
