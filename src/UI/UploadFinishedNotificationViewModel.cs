using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.UI;

/// <summary>
/// Balloon text for an element whose upload finished.
/// </summary>
public class UploadFinishedNotificationViewModel
{
    public UploadFinishedNotificationViewModel(string elementName)
    {
        Header = elementName;
    }

    public string Header { get; }

    public string Message => SyncResources.Save_Finished_Balloon_Message;
}
