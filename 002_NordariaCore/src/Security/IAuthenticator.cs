namespace Nordaria.Core.Security;

/// <summary>
/// Gives a synchronous yes or no, with no reason when authentication fails.
/// </summary>
public interface IAuthenticator
{
    /// <summary>
    /// Authenticates a user
    /// </summary>
    /// <param name="username">The username</param>
    /// <param name="password">The password</param>
    /// <returns>True if the user was authenticated</returns>
    bool Authenticate(string username, string password);
}
