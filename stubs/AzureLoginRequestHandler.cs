// Stand-in for the interactive sign-in handler, which signs the user in with the server's identity
// provider. Instead it opens the login window (IBrowser) at the active server's address from
// RemoteServiceConfig.xml and waits for a loopback callback that no server sends, so the sign-in
// ends, not completed, when the user closes the window; for a local endpoint or one without an
// address it shows nothing.
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Implementation;
using IdentityModel.OidcClient.Browser;

namespace Caltevia.Empower.DataClient.RESTAccess.Token.Handlers;

/// <summary>
/// Shows the server's page in the login window.
/// </summary>
public class AzureLoginRequestHandler : ILoginRequestHandler
{
    private const string CALLBACK_URL = "http://127.0.0.1/signin-callback";

    private readonly IBrowser _browser;
    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly ILogWrapper _logWrapper;

    public AzureLoginRequestHandler(IBrowser browser, IServiceConfiguration serviceConfiguration, ILogWrapper logWrapper)
    {
        _browser = browser;
        _serviceConfiguration = serviceConfiguration;
        _logWrapper = logWrapper;
    }

    public async Task<bool> RequestLogin()
    {
        if (_serviceConfiguration.GetActiveServerEndpoint() is not ServerEndpoint { IsLocal: false, Url: { Length: > 0 } url })
        {
            _logWrapper.Info("Login request stand-in: the active endpoint has no server address; no sign-in is shown.");
            return false;
        }

        _logWrapper.Info("Login request stand-in: opening the login window at {0}.", url);
        var result = await _browser.InvokeAsync(new BrowserOptions(url, CALLBACK_URL), CancellationToken.None);

        return result.ResultType == BrowserResultType.Success;
    }
}
