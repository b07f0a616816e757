/*
 * Supplies plugins with the base provider's services and overrides only the creation of the
 * browser factory. Each factory it makes gets the logger, dispatcher, configuration and registry
 * accessor captured at construction. The configuration also goes to the base constructor, together
 * with application info, token store, file system and callback URI provider.
 */
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.Services;
using caltevia.empower.DataClient.Plugins.Contracts.Token;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Shared.Plugin;
using System.IO.Abstractions;
using System.Windows.Threading;

namespace Caltevia.Empower.DataClient.Sync.Plugin
{
    public class PluginServiceProvider : PluginServiceProviderBase
    {
        /// <summary>
        /// These four are held here to be forwarded into each browser factory; the logger,
        /// dispatcher and registry accessor are not passed to the base class.
        /// </summary>
        private readonly ILogWrapper _logWrapper;
        private readonly IServiceConfiguration _serviceConfiguration;
        private readonly Dispatcher _dispatcher;
        private readonly IRegistryAccessor _registryAccessor;

        public PluginServiceProvider(
            IApplicationInfo appInfo,
            ILogWrapper logWrapper,
            IServiceConfiguration serviceConfiguration,
            ITokenStore tokenStore,
            IFileSystem fileSystem,
            Dispatcher dispatcher,
            IRegistryAccessor registryAccessor,
            ILocalCallbackUriProvider localCallbackUriProvider)
            : base(appInfo, serviceConfiguration, tokenStore, fileSystem, localCallbackUriProvider)
        {
            _logWrapper = logWrapper;
            _serviceConfiguration = serviceConfiguration;
            _dispatcher = dispatcher;
            _registryAccessor = registryAccessor;
        }

        protected override IPluginWebBrowserFactory GetPluginWebBrowserFactory()
        {
            // Each call builds a new factory, and no instance is cached here.
            return new PluginWebBrowserFactory(_logWrapper, _dispatcher, _serviceConfiguration, _registryAccessor);

        }
    }
}
