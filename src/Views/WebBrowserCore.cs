/*
 * Shows a WebView2 browser in its own WPF window and turns a navigation into an awaitable result.
 * NavigateAndGetResult resets per-call state, then on the main-thread dispatcher builds a fresh
 * window and browser, shows them and waits on a semaphore. Window_Loaded creates the WebView2
 * environment in the cache directory, and when initialization completes the browser goes to the
 * start URL. A navigation starting at any end-URL prefix is cancelled, its URI and the page HTML
 * are recorded, and the semaphore is released. Closing the window also releases it, so without a
 * match the result stays UserCancel.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Models.WebBrowser;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;

namespace Caltevia.Empower.DataClient.Sync.Views
{
    public class WebBrowserCore
    {
        private readonly IServiceConfiguration _serviceConfiguration;
        private readonly ILogWrapper _logWrapper;
        private readonly Dispatcher _mainThreadDispatcher;

        private Window _window;
        private WebView2 _webBrowser;
        /// <summary>
        /// Replaced on each call with a count of 0 and a maximum of 1, so the wait blocks until a
        /// matching navigation or a window close releases it.
        /// </summary>
        private SemaphoreSlim _semaphoreSignal;
        private Uri _responseUri;
        private BrowserResultState _resultState;
        private string _body;
        private string[] _endUrls;
        /// <summary>
        /// Starts as true and becomes false only when the registry reports OS primary-account
        /// single sign-on as disabled; it is passed into the WebView2 environment options.
        /// </summary>
        private readonly bool _allowSingleSignOnUsingOsPrimaryAccount = true;
        private readonly WebBrowserOptions _options;

        public WebBrowserCore(IServiceConfiguration serviceConfiguration, ILogWrapper logWrapper, Dispatcher mainThreadDispatcher, IRegistryAccessor registryAccessor, WebBrowserOptions options)
        {
            _serviceConfiguration = serviceConfiguration;
            _logWrapper = logWrapper;
            _mainThreadDispatcher = mainThreadDispatcher;
            _options = options;
            if (registryAccessor.IsSingleSignOnUsingOSPrimaryAccountDisabled())
            {
                _allowSingleSignOnUsingOsPrimaryAccount = false;
            }
        }

        public async Task<WebBrowserData> NavigateAndGetResult(string startUrl, string[] endUrls)
        {
            // Each call clears the previous result, and the state defaults to UserCancel so that
            // only a matching navigation can turn it into Success.
            _responseUri = null;
            _body = null;
            _endUrls = endUrls;
            _resultState = BrowserResultState.UserCancel;

            // The window and browser are WPF objects, so they are created and awaited on the
            // dispatcher thread; Invoke returns the lambda's task, which the outer await unwraps.
            return await _mainThreadDispatcher.Invoke(async () =>
            {
                InitWebBrowser(_options);

                
                if (!_window.IsLoaded)
                {
                    _window.Show();
                }

                // Setting Topmost on and then off brings the window to the front without keeping
                // it above other windows afterwards.
                _window.WindowState = WindowState.Normal;
                _window.Topmost = true;
                _window.Activate();
                _window.Topmost = false;

                // Set once Window_Loaded has initialized the browser with its own environment; set
                // before that, it would initialize the browser with default options.
                _webBrowser.CoreWebView2InitializationCompleted += (sender, args) => ((WebView2)sender).Source = new Uri(startUrl);

                // Awaiting inside the dispatcher lambda keeps the UI thread pumping messages while
                // the login page is in use.
                await _semaphoreSignal.WaitAsync();
                return new WebBrowserData { Uri = _responseUri, Body = _body, State = _resultState };
            });
        }

        private void InitWebBrowser(WebBrowserOptions options)
        {
            var iconUri = new Uri("pack://application:,,,/icon.ico", UriKind.RelativeOrAbsolute);

            try
            {
                // The user data folder is the same cache directory used for the environment in
                // Window_Loaded, so cookies and sessions persist between calls.
                _webBrowser = new WebView2 { CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = _serviceConfiguration.WebBrowserCoreCacheDirectory } };
                _webBrowser.NavigationStarting += WebBrowserNavigationStarting;
                _window = new Window { Width = options.Width, Height = options.Height, Title = options.Title, Icon = BitmapFrame.Create(iconUri) };

                _window.Loaded += Window_Loaded;
                _window.Closed += Window_Closed;
                _window.Content = _webBrowser;

                // A new semaphore is made for each window, so a release aimed at an earlier window
                // cannot reach the current wait.
                _semaphoreSignal = new SemaphoreSlim(0, 1);
            }
            catch (System.Exception e)
            {
                _logWrapper.Error(e);
            }
        }

        private async void WebBrowserNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            try
            {
                // A case-insensitive prefix match, so an end URL followed by any path or query
                // counts as reached; all other navigations continue normally.
                if (!_endUrls.Any(x => e.Uri.StartsWith(x, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return;
                }

                // Cancelling stops the browser from loading the end URL, while the URI, which
                // carries the response, is still kept.
                e.Cancel = true;
                _resultState = BrowserResultState.Success;
                _responseUri = new Uri(e.Uri);
                // ExecuteScriptAsync returns its result JSON-encoded, so the HTML comes back
                // quoted and escaped; the next line unescapes it and strips the quotes.
                _body = await _webBrowser.CoreWebView2.ExecuteScriptAsync("document.documentElement.outerHTML");
                _body = Regex.Unescape(_body).TrimStart('"').TrimEnd('"');
                // Released before Close so the waiting call sees the recorded Success state and
                // values.
                _semaphoreSignal.Release();
                _window.Close();
            }
            catch (System.Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Detaches the handlers from this window and browser, since every call builds a
                // new pair with its own subscriptions.
                _webBrowser.NavigationStarting -= WebBrowserNavigationStarting;
                _window.Loaded -= Window_Loaded;
                _window.Closed -= Window_Closed;
                _semaphoreSignal.Release();
            }
            catch (System.Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Turns off the SmartScreen feature, leaves language and target version at their
                // defaults, and applies the single sign-on flag.
                var environmentOptions = new CoreWebView2EnvironmentOptions("--disable-features=msSmartScreenProtection", null, null, _allowSingleSignOnUsingOsPrimaryAccount);
                // A null browser folder selects the installed WebView2 runtime, with user data in
                // the configured cache directory.
                var environment = await CoreWebView2Environment.CreateAsync(null, _serviceConfiguration.WebBrowserCoreCacheDirectory, environmentOptions);
                await _webBrowser.EnsureCoreWebView2Async(environment);
            }
            catch (System.Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }
    }
}
