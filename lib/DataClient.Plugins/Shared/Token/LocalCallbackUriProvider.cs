using System.Net;
using System.Net.Sockets;
using caltevia.empower.DataClient.Plugins.Contracts.Token;

namespace caltevia.empower.DataClient.Plugins.Shared.Token;

/// <summary>
/// Gives <c>http://127.0.0.1:&lt;port&gt;/</c> on a loopback port that is free when asked.
/// </summary>
public class LocalCallbackUriProvider : ILocalCallbackUriProvider
{
    public Uri GetLocalCallbackUri()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        return new Uri($"http://127.0.0.1:{port}/");
    }
}
