using System.Windows.Input;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// Settings part pointing to the folder of failed uploads.
/// </summary>
public class SyncUploadsFailedWarningControlViewModel
{
    public SyncUploadsFailedWarningControlViewModel(ICommand openFailedUploadsFolderCommand)
    {
        OpenFailedUploadsFolderCommand = openFailedUploadsFolderCommand;
    }

    public ICommand OpenFailedUploadsFolderCommand { get; }
}
