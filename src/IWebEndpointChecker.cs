using caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;

namespace Caltevia.Empower.DataClient.Sync;

/// <summary>
/// Asks a server endpoint for the version of its interface.
/// </summary>
public interface IWebEndpointChecker
{
    /// <summary>
    /// The endpoint's interface version, or null when it does not answer.
    /// </summary>
    Task<Version> GetApiVersion(IServerEndpoint serverEndpoint);
}
