// Stand-in for the plug-in service, which finds the plug-ins of the synced folders and registers
// them with the plug-in host. Instead it takes the plug-in host (which loads none), logs and returns.
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Plugins.Contracts;
using Caltevia.Empower.DataClient.Shared.Enums;

namespace caltevia.empower.DataClient.AccessContracts.Plugins;

/// <summary>
/// Registers no plug-ins.
/// </summary>
public class PluginService : IPluginService
{
    private readonly ILogWrapper _logWrapper;

    public PluginService(IPluginHost pluginHost, ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public Task RegisterPluginsForFolders(ConnectionMode connectionMode)
    {
        _logWrapper.Info("Plug-in service stand-in ({0}): no plug-ins are registered.", connectionMode);

        return Task.CompletedTask;
    }
}
