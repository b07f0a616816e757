namespace Caltevia.Empower.DataClient.RESTAccess.Token.Handlers;

/// <summary>
/// Lets the user sign in interactively.
/// </summary>
public interface ILoginRequestHandler
{
    /// <summary>
    /// Shows the sign-in and tells whether it succeeded.
    /// </summary>
    Task<bool> RequestLogin();
}
