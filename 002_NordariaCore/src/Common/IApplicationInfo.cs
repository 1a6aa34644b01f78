/*
 * Describes an application's name, version and release date.
 */
namespace Nordaria.Core.Common
{
    public interface IApplicationInfo
    {
        string AppName { get; }
        
        Version Version { get; }

        DateTime ReleaseDate { get; }
    }
}
