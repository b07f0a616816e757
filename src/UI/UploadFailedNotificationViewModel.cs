using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.UI;

/// <summary>
/// Balloon text for an element whose upload failed.
/// </summary>
public class UploadFailedNotificationViewModel
{
    public UploadFailedNotificationViewModel(string elementName)
    {
        Header = elementName;
    }

    public string Header { get; }

    public string Message => SyncResources.Save_Failed_Balloon_Message;
}
