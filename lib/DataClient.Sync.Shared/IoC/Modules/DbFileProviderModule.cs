using Autofac;
using Caltevia.Empower.DataClient.Shared.FileSystem;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// The database file providers, made per DbFileProviderType through Func&lt;DbFileProviderType, IDbFileProvider&gt;.
/// </summary>
public class DbFileProviderModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<DbFileProvider>().As<IDbFileProvider>();
    }
}
