namespace Caltevia.Empower.DataClient.AccessContracts.Service;

/// <summary>
/// Uploads the elements saved into the active server's upload folder.
/// </summary>
public interface IUploadService
{
    void StartUploadTimer();

    void StopUploadTimer();
}
