// Stand-in for the plug-in host, which loads the plug-ins and hands them the program's services.
// Instead it takes the plug-in service provider and logger, logs that it loads no plug-ins and
// keeps neither.
using caltevia.empower.DataClient.Plugins.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.Logging;
using caltevia.empower.DataClient.Plugins.Contracts.Services;

namespace caltevia.empower.DataClient.Plugins.Host;

/// <summary>
/// Hosts no plug-ins.
/// </summary>
public class DotNetCorePluginHost : IPluginHost
{
    public DotNetCorePluginHost(IPluginServiceProvider pluginServiceProvider, IPluginLogger pluginLogger)
    {
        pluginLogger.Info($"Plug-in host stand-in: no plug-ins are loaded; {pluginServiceProvider.GetType().Name} would serve them.");
    }
}
