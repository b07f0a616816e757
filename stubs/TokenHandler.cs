// Stand-in for the token handler, which signs the user in towards the server and keeps the token.
// Instead it keeps no token: when the first sync run after start, or after a sign-out, begins,
// it has the login window shown once through the login request handler.
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.RESTAccess.Token.Handlers;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Model.SyncState;
using Caltevia.Empower.DataClient.Shared.SyncState;

namespace Caltevia.Empower.DataClient.RESTAccess.Token;

/// <summary>
/// Shows the sign-in once per start and after each sign-out, and keeps nothing from it.
/// </summary>
public class TokenHandler : ITokenHandler
{
    private readonly ILoginRequestHandler _loginRequestHandler;
    private readonly ILogWrapper _logWrapper;
    private int _signInPending = 1;

    public TokenHandler(ILoginRequestHandler loginRequestHandler, IRegisterSyncStateEvents registerSyncStateEvents, ILogWrapper logWrapper)
    {
        _loginRequestHandler = loginRequestHandler;
        _logWrapper = logWrapper;
        registerSyncStateEvents.SyncStateChanged += OnSyncStateChanged;
    }

    public void DeleteToken()
    {
        _logWrapper.Info("Token handler stand-in: no token is stored; the next sync shows the sign-in again.");
        Interlocked.Exchange(ref _signInPending, 1);
    }

    private void OnSyncStateChanged(object sender, ISyncStateChangeNotification notification)
    {
        if (notification.SyncState == SyncState.Starting && Interlocked.Exchange(ref _signInPending, 0) == 1)
        {
            SignIn().DoNotAwait(_logWrapper);
        }
    }

    private async Task SignIn()
    {
        var signedIn = await _loginRequestHandler.RequestLogin();
        _logWrapper.Info("Token handler stand-in: sign-in {0}; no token is kept.", signedIn ? "completed" : "not completed");
    }
}
