// Stand-in for the manifest module, which registers the manifest services.
// Instead it registers the manifest data request stand-in.
using Autofac;

namespace caltevia.Empower.DataClient.Manifest.IoC;

/// <summary>
/// Registers the manifest data requests.
/// </summary>
public class ManifestModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<ManifestDataRequestManager>().As<IManifestDataRequestManager>();
        base.Load(builder);
    }
}
