using Autofac;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Sync.Plugin;
using Caltevia.Empower.DataClient.Sync.Shared.Plugin;
using Caltevia.Empower.DataClient.Sync.Token;

using caltevia.empower.DataClient.Plugins.Contracts.Services;
namespace Caltevia.Empower.DataClient.Sync.IoC.Modules;

/// <summary>
///     Autofac module for registering Custom authentication IoC dependencies
/// </summary>
public class CustomAuthenticationModule : Module
{
    /// <summary>
    ///     Add all IoC services to registration
    /// </summary>
    /// <param name="builder">The autofac container builder.</param>
    protected override void Load(ContainerBuilder builder)
    {
        // Registered per dependency, so each resolve gets a new token store rather than a shared
        // one.
        builder.RegisterType<TokenStore>().As<ITokenStore>();
        builder.RegisterType<EncryptedFileTokenStore>().As<IEncryptedFileTokenStore>();

        // Keyed by request type, so this service is only reached when resolved with the custom
        // request key, not as a plain ITokenService.
        builder.RegisterType<ForeignIdTokenService>()
            .Keyed<ITokenService>(TokenRequestType.CustomRequest);

        // Calls the base module after its own registrations.
        base.Load(builder);
    }
}
