/*
 * Fixed download location, installer file name and setup description file for cloud storage.
 */
using Nordaria.Core.Data;

namespace Nordaria.Core.Apps;

public class CloudStorageSetup : ISetup
{
    public string ResourceLocation => "https://updates.example/downloads/cloudstorage";
    public string Installer => "StorageInstaller.exe";
    public string SetupInfo => "cloudinfo.xml";
}
