using Autofac;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC;

/// <summary>
/// Collects the registrations of the program's container and builds it.
/// </summary>
public interface IRegistrationOrchestrator
{
    /// <summary>
    /// Adds registrations; they run after the defaults and after earlier actions, in order.
    /// </summary>
    void PopulateBuilder(Action<ContainerBuilder> populateAction);

    IContainer BuildContainer();
}
