using caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// One ServerEndpoint entry of RemoteServiceConfig.xml.
/// </summary>
public class ServerEndpoint : IServerEndpoint
{
    public ServerEndpoint(string serverName, string url, bool isLocal)
    {
        ServerName = serverName;
        Url = url;
        IsLocal = isLocal;
    }

    public string ServerName { get; }

    /// <summary>
    /// The server's address; a local endpoint needs none.
    /// </summary>
    public string Url { get; }

    public bool IsLocal { get; }

    /// <summary>
    /// True for a remote entry without an address.
    /// </summary>
    public bool HasNoServerEndpoint => !IsLocal && string.IsNullOrWhiteSpace(Url);
}
