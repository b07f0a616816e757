namespace caltevia.empower.DataClient.AccessContracts.Service;

/// <summary>
/// Downloads the binary files of the synced elements.
/// </summary>
public interface IBinaryDownloadService
{
    void StartDownload();
}
