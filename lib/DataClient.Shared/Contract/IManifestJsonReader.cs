using Caltevia.Empower.DataClient.Shared.Configuration;

namespace Caltevia.Empower.DataClient.Shared.Contract;

/// <summary>
/// Reads a product manifest file.
/// </summary>
public interface IManifestJsonReader
{
    /// <summary>
    /// The data kinds the manifest at this path turns on.
    /// </summary>
    ProductManifestConfiguration ReadProductManifest(string path);
}
