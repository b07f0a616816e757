/*
 * Exposes a browser to plugins through a MarshalByRefObject, wrapping a WebBrowserCore that is
 * built with the given title and the default window size. A navigation runs as a long-running
 * plugin task that awaits the core's result and copies it into the plugin contract type.
 */
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.WebBrowser;
using caltevia.empower.DataClient.Plugins.Shared.Tasks;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Models.WebBrowser;
using Caltevia.Empower.DataClient.Sync.Views;
using System;
using System.Windows.Threading;

namespace Caltevia.Empower.DataClient.Sync.Plugin
{
    public class PluginWebBrowser : MarshalByRefObject, IWebBrowser
    {
        private readonly WebBrowserCore _webBrowserCore;

        public PluginWebBrowser(
            IServiceConfiguration serviceConfiguration,
            ILogWrapper logWrapper,
            Dispatcher mainThreadDispatcher,
            IRegistryAccessor registryAccessor,
            string title)
        {
            _webBrowserCore = new WebBrowserCore(
                serviceConfiguration,
                logWrapper,
                mainThreadDispatcher,
                registryAccessor,
                new WebBrowserOptions(title));
        }

        public LongRunningPluginTask<PluginWebBrowserData> NavigateAndGetResult(
            string startUrl,
            string[] endUrls)
        {
            return LongRunningPluginTask.Start<PluginWebBrowserData>(
                async (cts) =>
                {
                    var browserData = await _webBrowserCore.NavigateAndGetResult(startUrl, endUrls);
                    // Body and address are copied unchanged. Any state other than Success is
                    // reported to the plugin as Cancelled.
                    return new PluginWebBrowserData
                    {
                        Body = browserData.Body,
                        Uri = browserData.Uri,
                        State = browserData.State == BrowserResultState.Success ? PluginBrowserResultState.Success : PluginBrowserResultState.Cancelled,
                    };
                });
        }

        /// <summary>
        /// Returning null gives this remoted object an unlimited lease, so its proxy does not
        /// expire while a plugin still holds it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
