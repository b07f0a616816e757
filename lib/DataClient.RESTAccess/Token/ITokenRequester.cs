namespace Caltevia.Empower.DataClient.RESTAccess.Token;

/// <summary>
/// Requests a token from the server in one way of signing in.
/// </summary>
public interface ITokenRequester
{
}
