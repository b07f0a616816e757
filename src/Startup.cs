/*
 * Configures an ASP.NET Core host that serves SignalR hubs behind JWT bearer authentication.
 * ConfigureServices sets JWT bearer as the default authentication and challenge scheme and takes
 * the token validation parameters from the local service context provider in the prebuilt Autofac
 * container. It also sets SignalR timeouts and JSON payload converters, then loads the service
 * collection into a child lifetime scope of that container so hubs resolve through Autofac.
 * Configure adds routing, authentication and authorization in that order and maps each hub to a
 * path named after its type. A token may also arrive in the access_token query string, and a
 * validated token passes only if its identity name equals the local service context's user
 * identifier.
 */
using System;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using caltevia.empower.DataClient.Common.JSON;
using caltevia.empower.DataClient.Hubs.Core;
using caltevia.empower.DataClient.Hubs.DebugTools;
using caltevia.empower.DataClient.Hubs.Eav;
using caltevia.empower.DataClient.Hubs.Mails;
using caltevia.empower.DataClient.Hubs.Slides;
using Caltevia.Empower.DataClient.Shared.LocalService;
using Caltevia.Empower.DataClient.Sync.Shared.IoC;
using Caltevia.Empower.DataClient.Sync.StartupSettings;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Caltevia.Empower.DataClient.Sync
{
    public class Startup
    {
        /// <summary>
        /// Read only to turn on detailed SignalR errors when the environment is Development.
        /// </summary>
        private readonly IWebHostEnvironment _env;
        /// <summary>
        /// Prebuilt Autofac container that supplies the token validation parameters and
        /// command-line settings, and is the parent of the lifetime scope that becomes the
        /// application's service provider.
        /// </summary>
        private readonly IContainer _iocContainer;

        public Startup(IWebHostEnvironment env, IContainer iocContainer)
        {
            _env = env;
            _iocContainer = iocContainer;
        }

        /// <summary>
        /// Returning an AutofacServiceProvider replaces the default provider, so hubs and
        /// middleware resolve from the lifetime scope built at the end of this method.
        /// </summary>
        public IServiceProvider ConfigureServices(IServiceCollection services)
        {
            // Both defaults point at the bearer scheme, so a request without a valid token is
            // challenged by the JWT handler.
            services.AddAuthentication(options =>
                {
                    options.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                    options.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
                })
                .AddJwtBearer(options =>
                {
                    // The first hook can swap in a token from the query string before validation,
                    // and the second adds the user-identity check after the signature and claims
                    // have been validated.
                    options.Events = new JwtBearerEvents
                    {
                        OnMessageReceived = EnsureAlternativeTokenIsUsed,
                        OnTokenValidated = VerifyUserContext
                    };
                    options.RequireHttpsMetadata = false;
                    options.SaveToken = false;
                    // Resolved from the outer container rather than from per-request services, so
                    // the validation parameters come from the context provider registered there.
                    var serviceContextProvider = _iocContainer.Resolve<ILocalServiceContextProvider>();
                    options.TokenValidationParameters = serviceContextProvider.GetTokenValidationParameters();
                });

            services.AddSignalR(options =>
                {
                    options.EnableDetailedErrors = _env.IsDevelopment();
                    // The server treats a client as gone only after two hours without any message
                    // from it.
                    options.ClientTimeoutInterval = TimeSpan.FromHours(2);
                    options.HandshakeTimeout = TimeSpan.FromMinutes(1);
                })
                .AddJsonProtocol(options =>
                {
                    // With IgnoreCycles, a property that would repeat an object already being
                    // written is skipped, so circular object graphs serialize instead of throwing.
                    options.PayloadSerializerOptions.ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles;
                    options.PayloadSerializerOptions.Converters.Add(new PrefixIdTextJsonConverter()); //Ensure the normal contracts are being used by the frontend
                    options.PayloadSerializerOptions.Converters.Add(new CultureJsonConverter());
                    // Enums travel as their names rather than numbers, in both directions.
                    options.PayloadSerializerOptions.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter());
                })
                .AddHubOptions<CorporateDesignHub>(options => { options.MaximumReceiveMessageSize = 512 * 1024; })
                .AddHubOptions<FileHub>(options => { options.MaximumReceiveMessageSize = 512 * 1024; })
                .AddHubOptions<ThumbnailHub>(options => { options.MaximumReceiveMessageSize = 512 * 1024; });

            // The registrations go into a child scope of the outer container. Populate runs before
            // RegisterDeferredTypes on the same builder, and the outer container itself gets no
            // new registrations.
            var container = _iocContainer.BeginLifetimeScope(builder =>
            {
                builder.Populate(services);
                builder.RegisterDeferredTypes();
            });
            
            return new AutofacServiceProvider(container);
        }

        public void Configure(IApplicationBuilder app)
        {
            app.UseRouting();
            // Authentication must run before authorization so the principal set by the bearer
            // handler is there when policies are checked.
            app.UseAuthentication();
            app.UseAuthorization(); //Authorization needs to be called after UseRouting() but before UseEndpoints()
            app.UseEndpoints(routes =>
            {
                // These 512 KiB (524,288-byte) transport limits match the
                // MaximumReceiveMessageSize given to the same three hubs in ConfigureServices;
                // change both together.
                routes.MapHub<CorporateDesignHub>("/CorporateDesignHub", options =>
                    {
                        const int maxBufferSize = 512 * 1024; //512 kib
                        options.ApplicationMaxBufferSize = maxBufferSize;
                        options.TransportMaxBufferSize = maxBufferSize;
                    });
                routes.MapHub<StampHub>("/StampHub");
                routes.MapHub<SettingsHub>("/SettingsHub");
                routes.MapHub<FileHub>("/FileHub", options =>
                {
                    const int maxBufferSize = 512 * 1024; //512 kib
                    options.ApplicationMaxBufferSize = maxBufferSize;
                    options.TransportMaxBufferSize = maxBufferSize;
                });
                routes.MapHub<FeatureHub>("/FeatureHub");
                routes.MapHub<LockingHub>("/LockingHub");
                routes.MapHub<PermissionHub>("/PermissionHub");
                routes.MapHub<PrincipalHub>("/PrincipalHub");
                routes.MapHub<RequestSyncHub>("/RequestSyncHub");
                routes.MapHub<UserHub>("/UserHub");
                routes.MapHub<LibrarySearchHub>("/LibrarySearchHub");
                routes.MapHub<LibraryElementHub>("/LibraryElementHub");
                routes.MapHub<LibraryFolderHub>("/LibraryFolderHub");
                routes.MapHub<UserPreferencesHub>("/UserPreferencesHub");
                routes.MapHub<SyncStateHub>("/SyncStateHub");
                routes.MapHub<LanguageGroupHub>("/LanguageGroupHub");
                routes.MapHub<ProductHub>("/ProductHub");
                routes.MapHub<ElementLanguageHub>("/ElementLanguageHub");
                routes.MapHub<SpellCheckLanguageHub>("/SpellCheckLanguageHub");
                routes.MapHub<FavoriteHub>("/FavoriteHub");
                routes.MapHub<ThumbnailHub>("/ThumbnailHub", options =>
                {
                    const int maxBufferSize = 512 * 1024; //512 kib
                    options.ApplicationMaxBufferSize = maxBufferSize;
                    options.TransportMaxBufferSize = maxBufferSize;
                });
                routes.MapHub<AutocompletionHub>("/AutocompletionHub");
                routes.MapHub<VersionHistoryHub>("/VersionHistoryHub");
                routes.MapHub<UpdateGroupHub>("/UpdateGroupHub");
                routes.MapHub<CustomAuthenticationHub>("/CustomAuthenticationHub");
                routes.MapHub<ShareLinkHub>("/ShareLinkHub");
                routes.MapHub<EnvironmentInformationHub>("/EnvironmentInformationHub");
                routes.MapHub<DiagnosticsHub>("/DiagnosticsHub");
                routes.MapHub<EavHub>("/EavHub");
                routes.MapHub<PresentationHub>("/PresentationHub");
                routes.MapHub<SignatureHub>("/SignatureHub");
                routes.MapHub<MailsCustomizingHub>("/MailsCustomizingHub");
                routes.MapHub<FolderCompanyAssignmentHub>("/FolderCompanyAssignmentHub");
                routes.MapHub<CampaignHub>("/CampaignHub");

                //enable debug mode over command line
                var startupSettings = _iocContainer.Resolve<ICommandLineSettings>();
                // The property pattern is false when the settings are null or the flag is off, so
                // debug discovery is published only when explicitly enabled.
                if (startupSettings is { EnableHubDiscovery: true })
                {
                    routes.PublishForDebugClient(app);
                }
            });
        }

        /// <summary>
        /// When the access_token query parameter is non-empty, it becomes the token to validate in
        /// place of the Authorization header. Otherwise context.Token stays unset and the handler
        /// reads the header as usual.
        /// </summary>
        private static System.Threading.Tasks.Task EnsureAlternativeTokenIsUsed(MessageReceivedContext context)
        {
            var accessToken = context.Request.Query["access_token"];
            if (!string.IsNullOrEmpty(accessToken))
            {
                context.Token = accessToken;
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// This method checks if the validated token belongs to the user of the local service context. If the user name is not matching
        /// the token validation fails.
        /// </summary>
        private static async System.Threading.Tasks.Task VerifyUserContext(TokenValidatedContext context)
        {
            var localServiceContextProvider = context.HttpContext.RequestServices.GetRequiredService<ILocalServiceContextProvider>();
            // Fetched for each validated token, so the comparison always uses the provider's
            // current user identifier.
            var requestedUserIdentifier = await localServiceContextProvider.GetUserIdentifier();
            
            // A plain string comparison, so it is case-sensitive and ordinal; any difference in
            // casing fails the request.
            if (context.Principal.Identity.Name != requestedUserIdentifier)
            {
                context.Fail("Wrong Local Service Context User Identifier");
                return;
            }

            // Marks the validated principal as the request's authenticated result.
            context.Success();
        }
    }
}
