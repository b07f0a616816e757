using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.SyncState;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Model of the tray icon itself: its tooltip.
/// </summary>
public class SyncViewModel
{
    public SyncViewModel(SharedCommandProvider sharedCommandProvider, IServiceConfiguration serviceConfiguration,
        ILogWrapper logWrapper, IRaiseSyncStateEvents raiseSyncStateEvents,
        IRegisterSyncStateEvents registerSyncStateEvents, bool isOnlineMode)
    {
        try
        {
            var serverName = serviceConfiguration.GetActiveServerEndpoint()?.ServerName;
            ToolTipText = isOnlineMode
                ? $"{SyncResources.Sync_TrayTooltip} - {SyncResources.Sync_OnlineMode}"
                : $"{SyncResources.Sync_TrayTooltip} - {serverName}";
        }
        catch (Exception e)
        {
            logWrapper.Error(e);
        }
    }

    /// <summary>Tooltip of the tray icon: program name and active server (or online mode).</summary>
    public string ToolTipText { get; }
}
