namespace Nordaria.Core.Security;

/// <summary>
/// Username and password pair; either value may be null.
/// </summary>
public interface ICredentials
{
    
    public string? Username { get; }
    
    public string? Password { get; }
}
