using caltevia.empower.DataClient.Plugins.Contracts.Token;

namespace caltevia.empower.DataClient.Plugins.Shared.Token;

/// <summary>
/// The loopback callback of plug-in sign-ins; nothing asks it for an address.
/// </summary>
public class LocalCallbackUriProvider : ILocalCallbackUriProvider
{
}
