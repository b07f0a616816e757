namespace caltevia.empower.DataClient.Plugins.Contracts.Token;

/// <summary>
/// Gives the loopback address to which a plug-in's sign-in redirects.
/// </summary>
public interface ILocalCallbackUriProvider
{
}
