namespace Caltevia.Empower.DataClient.RESTAccess.Token;

/// <summary>
/// The ways a token can be requested.
/// </summary>
public enum TokenRequestType
{
    WindowsAuthentication,
    CustomRequest
}
