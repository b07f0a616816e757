/*
 * Minimal view that only supplies the first-sync title; it takes a log wrapper in its constructor
 * and adds no commands or properties.
 */
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class OnlineModeViewModel : HostedControlBaseViewModel
{
    private readonly ILogWrapper _logWrapper;
    public OnlineModeViewModel(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
    }

    public override string Title => SyncResources.Sync_Title_FirstSync;
}
