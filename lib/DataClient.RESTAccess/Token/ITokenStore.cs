namespace Caltevia.Empower.DataClient.RESTAccess.Token;

/// <summary>
/// Keeps the tokens between runs.
/// </summary>
public interface ITokenStore
{
}
