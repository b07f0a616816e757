namespace Caltevia.Empower.DataClient.Shared.Configuration;

/// <summary>
/// Which optional data kinds the installed products' manifests ask the sync to fetch.
/// </summary>
public class ProductManifestConfiguration
{
    public bool SyncAdditionalData { get; set; }

    public bool SyncEavData { get; set; }

    public bool SyncMailsData { get; set; }
}
