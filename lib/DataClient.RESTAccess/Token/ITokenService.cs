namespace Caltevia.Empower.DataClient.RESTAccess.Token;

/// <summary>
/// Provides the token for one way of signing in.
/// </summary>
public interface ITokenService
{
}
