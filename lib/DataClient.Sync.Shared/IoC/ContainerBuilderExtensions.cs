using Autofac;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC;

/// <summary>
/// Registrations made in the local data service's lifetime scope, after the ASP.NET Core services.
/// </summary>
public static class ContainerBuilderExtensions
{
    /// <summary>
    /// Registers the types that depend on ASP.NET Core services. The hubs take no constructor
    /// arguments and SignalR activates them itself, so there is nothing to add.
    /// </summary>
    public static void RegisterDeferredTypes(this ContainerBuilder builder)
    {
    }
}
