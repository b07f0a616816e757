/*
 * Registers the local repositories and the favorite LiteDB provider with Autofac's default
 * lifetime, so each resolution builds a new instance and none is shared.
 */
using Autofac;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.LiteDBAccess.LocalRepositories;
using Caltevia.Empower.DataClient.LiteDBAccess.Provider;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// The local LiteDB stores, made per DbFileProviderType through Func&lt;DbFileProviderType, T&gt;.
/// </summary>
public class CacheModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // Autofac generates the Func factories named above from these plain registrations, so a
        // caller passes the provider type when it asks for a store.
        builder.RegisterType<SettingsLocalRepository>().As<ISettingsLocalRepository>();
        builder.RegisterType<FeatureLocalRepository>().As<IFeatureLocalRepository>();
        builder.RegisterType<FeatureTreeLocalRepository>().As<IFeatureTreeLocalRepository>();
        builder.RegisterType<FavoriteLiteDbProvider>().As<IFavoriteLiteDbProvider>();
    }
}
