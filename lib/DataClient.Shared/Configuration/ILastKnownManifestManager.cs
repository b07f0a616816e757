namespace Caltevia.Empower.DataClient.Shared.Configuration;

/// <summary>
/// The product manifest configuration the local data was last synced for.
/// </summary>
public interface ILastKnownManifestManager
{
    /// <summary>
    /// All data kinds off when none was stored yet.
    /// </summary>
    ProductManifestConfiguration GetLastKnownProductManifestConfiguration();

    void SetLastKnownManifestConfiguration(ProductManifestConfiguration configuration);
}
