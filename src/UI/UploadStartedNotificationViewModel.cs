/*
 * Fixes the queued-upload balloon text once, at construction, from the count.
 */
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.UI;

/// <summary>
/// Balloon text for uploads that were queued.
/// </summary>
public class UploadStartedNotificationViewModel
{
    public UploadStartedNotificationViewModel(int count)
    {
        // A count of 2 or more is filled into the plural text; 1, 0 or less get the singular text.
        Message = count > 1 ? string.Format(SyncResources.Sync_SavingElements, count) : SyncResources.Sync_SavingElement;
    }

    public string Header => SyncResources.Save_Balloon_Caption;

    public string Message { get; }
}
