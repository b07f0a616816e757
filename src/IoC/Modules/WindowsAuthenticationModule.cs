using System.Windows.Threading;
using Autofac;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.RESTAccess.Token.Handlers;
using Caltevia.Empower.DataClient.RESTAccess.Token.WindowsAuthentication;
using Caltevia.Empower.DataClient.Sync.Token;

namespace Caltevia.Empower.DataClient.Sync.IoC.Modules;

/// <summary>
///     Autofac module for registering Windows Authentication IoC dependencies
/// </summary>
public class WindowsAuthenticationModule : Module
{
    /// <summary>
    ///     Add all IoC services to registration
    /// </summary>
    /// <param name="builder">The autofac container builder.</param>
    protected override void Load(ContainerBuilder builder)
    {
        // Captures the dispatcher of the thread that loads this module, so the module must be
        // loaded on the UI thread for dispatched work to reach it.
        builder.RegisterInstance(Dispatcher.CurrentDispatcher);
        builder.RegisterType<TokenStore>().As<ITokenStore>();

        // Registered unkeyed, unlike the custom module, so it is the default ITokenService in this
        // setup.
        builder.RegisterType<WindowsCredentialsManagmentTokenService>()
            .As<ITokenService>();

        // Keyed by request type; only resolved when the Windows authentication key is requested.
        builder.RegisterType<WindowAuthenticationTokenRequester>()
            .Keyed<ITokenRequester>(TokenRequestType.WindowsAuthentication);

        // Exposed under all of its interfaces, so any consumer of those handler interfaces
        // receives it.
        builder.RegisterType<AzureLoginRequestHandler>().AsImplementedInterfaces();
            
        base.Load(builder);
    }
}
