using Caltevia.Empower.DataClient.Shared.Enums;

namespace caltevia.empower.DataClient.AccessContracts.Plugins;

/// <summary>
/// Finds the plug-ins of the synced folders and registers them with the plug-in host.
/// </summary>
public interface IPluginService
{
    Task RegisterPluginsForFolders(ConnectionMode connectionMode);
}
