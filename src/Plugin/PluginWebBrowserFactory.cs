/*
 * Creates plugin browsers on request. Each one gets the logger, main-thread dispatcher,
 * configuration and registry accessor that this factory was constructed with, plus a title
 * supplied by the caller. Plugins reach the factory through a MarshalByRefObject proxy.
 */
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.Services;
using caltevia.empower.DataClient.Plugins.Contracts.WebBrowser;
using Caltevia.Empower.DataClient.Shared.Contract;
using System;
using System.Windows.Threading;

namespace Caltevia.Empower.DataClient.Sync.Plugin
{
    public class PluginWebBrowserFactory : MarshalByRefObject, IPluginWebBrowserFactory
    {
        private readonly ILogWrapper _logWrapper;
        private readonly Dispatcher _dispatcher;
        private readonly IServiceConfiguration _serviceConfiguration;
        private readonly IRegistryAccessor _registryAccessor;

        public PluginWebBrowserFactory(
            ILogWrapper logWrapper,
            Dispatcher dispatcher,
            IServiceConfiguration serviceConfiguration,
            IRegistryAccessor registryAccessor)
        {
            _logWrapper = logWrapper;
            _dispatcher = dispatcher;
            _serviceConfiguration = serviceConfiguration;
            _registryAccessor = registryAccessor;
        }

        public IWebBrowser GetPluginWebBrowser(
            string title)
        {
            // Each call creates a new browser, with its own core, whose window title comes from
            // the argument.
            return new PluginWebBrowser(_serviceConfiguration, _logWrapper, _dispatcher, _registryAccessor, title);
        }

        /// <summary>
        /// A null lease keeps the factory reachable for as long as its remoting proxy exists,
        /// instead of letting it expire.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
