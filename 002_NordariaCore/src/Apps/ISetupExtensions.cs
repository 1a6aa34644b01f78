/*
 * Joins a setup's resource location with its description or installer file name using
 * Path.Combine, giving the paths that UpdateChecker downloads or runs.
 */
namespace Nordaria.Core.Apps;

    public static class ISetupExtensions
    {
        public static string SetupInfoPath(this ISetup setup)
        {
            return Path.Combine(setup.ResourceLocation, setup.SetupInfo);
        }
        
        public static string InstallerPath(this ISetup setup)
        {
            return Path.Combine(setup.ResourceLocation, setup.Installer);
        }
    }
