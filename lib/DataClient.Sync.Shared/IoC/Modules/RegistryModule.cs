/*
 * Registers registry access as a new instance per resolution for types that depend on
 * IRegistryAccessor.
 */
using Autofac;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Common.Info;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// Registry access.
/// </summary>
public class RegistryModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<RegistryAccessor>().As<IRegistryAccessor>();
    }
}
