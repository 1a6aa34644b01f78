/*
 * Installer run modes; UpdateChecker passes Update as the string "3".
 */
namespace Nordaria.Core.Apps
{
    public enum StartupMode : int
    {
        Unknown = 0,
        BuildPackage = 1,
        Install = 2,
        Update = 3,
        Uninstall = 4,
    }
}
