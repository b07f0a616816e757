// Stand-in for the activation module, which registers the solution activation services.
// Instead it registers the solution activation stand-in.
using Autofac;

namespace Caltevia.Empower.DataClient.Sync.Shared.Activation;

/// <summary>
/// Registers the solution activation.
/// </summary>
public class ActivationModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<SolutionActivationService>().As<ISolutionActivationService>();
        base.Load(builder);
    }
}
