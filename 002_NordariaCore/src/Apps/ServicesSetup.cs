/*
 * Fixed download location, installer file name and setup description file for the services.
 */
using Nordaria.Core.Data;

namespace Nordaria.Core.Apps;

public class ServicesSetup : ISetup
{
    public string ResourceLocation => "https://updates.example/downloads/services";
    public string Installer => "SvcInstaller.exe";
    public string SetupInfo => "serviceinfo.xml";
}
