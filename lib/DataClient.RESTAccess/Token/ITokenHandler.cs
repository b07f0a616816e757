namespace Caltevia.Empower.DataClient.RESTAccess.Token;

/// <summary>
/// Holds the sign-in of the user towards the server.
/// </summary>
public interface ITokenHandler
{
    /// <summary>
    /// Forgets the stored token, so the next sync signs in again.
    /// </summary>
    void DeleteToken();
}
