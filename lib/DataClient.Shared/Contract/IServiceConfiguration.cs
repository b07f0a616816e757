using caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;
using Caltevia.Empower.DataClient.Shared.Enums;

namespace Caltevia.Empower.DataClient.Shared.Contract;

/// <summary>
/// The server endpoints of RemoteServiceConfig.xml and the local folders that follow from the active one.
/// </summary>
public interface IServiceConfiguration
{
    /// <summary>
    /// Full path of RemoteServiceConfig.xml, or null when none was found.
    /// </summary>
    string ConfigurationFileDirectory { get; }

    /// <summary>
    /// The folder that holds the synced data of the active server.
    /// </summary>
    string ActiveServerSyncDirectory { get; }

    /// <summary>
    /// The folder where the embedded browser keeps its cache.
    /// </summary>
    string WebBrowserCoreCacheDirectory { get; }

    /// <summary>
    /// The active endpoint, or null when the configuration has none.
    /// </summary>
    IServerEndpoint GetActiveServerEndpoint(ConfigCacheMode cacheMode = ConfigCacheMode.Local);

    IEnumerable<IServerEndpoint> GetServerEndpoints(ConfigCacheMode cacheMode);

    /// <summary>
    /// Makes the named server the active one in the configuration file that was read. Throws when the file
    /// cannot be read or written; the active server then stays as it was.
    /// </summary>
    void SetActiveServer(string serverName);
}
