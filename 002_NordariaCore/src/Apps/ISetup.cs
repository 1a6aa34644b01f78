/*
 * Names where a setup's files live: a base location plus two file names.
 */
namespace Nordaria.Core.Apps;

public interface ISetup
{
    string ResourceLocation { get; }

    string SetupInfo { get; }

    string Installer { get; }
}
