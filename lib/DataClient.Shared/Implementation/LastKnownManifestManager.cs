/*
 * Persists the last known product manifest configuration as JSON in the application data path; the
 * getter falls back to a new configuration, all data kinds off, when nothing usable is stored, and
 * the setter overwrites the whole file.
 */
using System.IO.Abstractions;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Shared.Configuration;
using Newtonsoft.Json;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// Stores the configuration as <c>LastKnownManifest.json</c> in the user's application data path.
/// </summary>
public class LastKnownManifestManager : ILastKnownManifestManager
{
    private const string FILE_NAME = "LastKnownManifest.json";

    private readonly IApplicationInfo _applicationInfo;
    private readonly IFileSystem _fileSystem;

    public LastKnownManifestManager(IApplicationInfo applicationInfo, IFileSystem fileSystem)
    {
        _applicationInfo = applicationInfo;
        _fileSystem = fileSystem;
    }

    private string FilePath => _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(false), FILE_NAME);

    public ProductManifestConfiguration GetLastKnownProductManifestConfiguration()
    {
        // A file holding JSON null also yields the all-off default; properties missing from the
        // JSON stay false, and malformed JSON is not caught here.
        return _fileSystem.File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<ProductManifestConfiguration>(_fileSystem.File.ReadAllText(FilePath)) ?? new ProductManifestConfiguration()
            : new ProductManifestConfiguration();
    }

    public void SetLastKnownManifestConfiguration(ProductManifestConfiguration configuration)
    {
        // Created first, since the folder may not exist before the first save.
        _fileSystem.Directory.CreateDirectory(_applicationInfo.GetApplicationDataPath(false));
        _fileSystem.File.WriteAllText(FilePath, JsonConvert.SerializeObject(configuration));
    }
}
