/*
 * Adapts the OIDC client's browser abstraction to a WebView2 login window. Each request goes to a
 * WebBrowserCore, which navigates to the start URL and completes once navigation reaches the end
 * URL. Any outcome other than success, including a thrown exception, is reported as a user
 * cancellation, so the OIDC client never receives an error result type from here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Models.WebBrowser;
using System.Windows.Threading;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Sync.Properties;
// ReSharper disable ExceptionNotDocumentedOptional

namespace Caltevia.Empower.DataClient.Sync.Views
{
    public class LoginWebBrowser : IBrowser
    {
        private readonly ILogWrapper _logWrapper;
        private readonly WebBrowserCore _webBrowserCore;
        public LoginWebBrowser(IServiceConfiguration serviceConfiguration, ILogWrapper logWrapper, Dispatcher mainThreadDispatcher, IRegistryAccessor registryAccessor)
        {
            _logWrapper = logWrapper;
            // One WebBrowserCore is created per instance and reused for every login, titled with
            // the localized login title.
            _webBrowserCore = new WebBrowserCore(serviceConfiguration, logWrapper, mainThreadDispatcher, registryAccessor, new WebBrowserOptions(SyncResources.Sync_Login_Title));
        }

#region Implementation of IBrowser

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken)
        {
            try
            {
                // The end URL is the only stop URL, so any navigation whose address starts with it
                // ends the login.
                var result = await _webBrowserCore.NavigateAndGetResult(options.StartUrl, new[] { options.EndUrl });

                if (result.State != BrowserResultState.Success)
                {
                    return new BrowserResult { ResultType = BrowserResultType.UserCancel };
                }

                // The full redirect URI, including its query, is handed back as the response the
                // OIDC client parses.
                return new BrowserResult { ResultType = BrowserResultType.Success, Response = result.Uri.AbsoluteUri };
            }
            catch (System.Exception ex)
            {
                _logWrapper.Error(ex);
                return new BrowserResult { ResultType = BrowserResultType.UserCancel };
            }
        }

#endregion
    }
}
