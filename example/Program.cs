using Nordaria.Core.Apps;

// Usage: dotnet run --project example -- <install folder> <folder with the published app info>
if (args.Length < 2)
{
    Console.WriteLine("Usage: dotnet run --project example -- <install folder> <folder with the published app info>");
    return 1;
}

bool available = await UpdateChecker.CheckForUpdateAsync(args[0], new FolderSetup(Path.GetFullPath(args[1])));
Console.WriteLine(available ? "Update available" : "No update available");
return 0;

/// <summary>
/// The cloud storage setup, published in a local folder.
/// </summary>
record FolderSetup(string ResourceLocation) : ISetup
{
    public string SetupInfo => new CloudStorageSetup().SetupInfo;
    public string Installer => new CloudStorageSetup().Installer;
}
