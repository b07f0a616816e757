namespace Caltevia.Empower.DataClient.RESTAccess.AutoDiscovery;

/// <summary>
/// Finds the servers this client may sync with.
/// </summary>
public interface IAutoDiscovery
{
}
