namespace caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;

/// <summary>
/// One server entry of the service configuration.
/// </summary>
public interface IServerEndpoint
{
    string ServerName { get; }

    /// <summary>
    /// True for an endpoint served on this machine; the tray icon is not shown for it.
    /// </summary>
    bool IsLocal { get; }

    /// <summary>
    /// True when the entry names no server address.
    /// </summary>
    bool HasNoServerEndpoint { get; }
}
