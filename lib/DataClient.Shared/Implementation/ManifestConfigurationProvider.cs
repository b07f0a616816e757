/*
 * Combines all product manifests into one configuration: it lists the *.json files in the manifest
 * folders that exist, reads each with the manifest reader and ORs their flags. The first call
 * computes and stores the result; later calls return that same object without rereading files.
 */
using System.IO.Abstractions;
using Caltevia.Empower.DataClient.Shared.Configuration;
using Caltevia.Empower.DataClient.Shared.Contract;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// Every <c>*.json</c> file in the possible manifest folders is a product manifest; a data kind is
/// on when any manifest turns it on. Computed on first use, then kept.
/// </summary>
public class ManifestConfigurationProvider : IManifestConfigurationProvider
{
    private readonly IManifestPathProvider _manifestPathProvider;
    private readonly IManifestJsonReader _manifestJsonReader;
    private readonly IFileSystem _fileSystem;
    private ProductManifestConfiguration _configuration;

    public ManifestConfigurationProvider(IManifestPathProvider manifestPathProvider, IManifestJsonReader manifestJsonReader, IFileSystem fileSystem)
    {
        _manifestPathProvider = manifestPathProvider;
        _manifestJsonReader = manifestJsonReader;
        _fileSystem = fileSystem;
    }

    public Task<ProductManifestConfiguration> GetProductManifestConfiguration()
    {
        return Task.FromResult(_configuration ??= ReadConfiguration());
    }

    private ProductManifestConfiguration ReadConfiguration()
    {
        var configuration = new ProductManifestConfiguration();
        // Missing folders are skipped and only files directly inside each folder are found; files
        // are read lazily as the loop enumerates.
        var manifests = _manifestPathProvider.GetPossibleManifestDirectories()
            .Where(_fileSystem.Directory.Exists)
            .SelectMany(directory => _fileSystem.Directory.GetFiles(directory, "*.json"))
            .Select(_manifestJsonReader.ReadProductManifest);

        foreach (var manifest in manifests)
        {
            // With manifests turning on only Additional and only Mails, the result has Additional
            // and Mails on and Eav off; no manifests leaves all three off.
            configuration.SyncAdditionalData |= manifest.SyncAdditionalData;
            configuration.SyncEavData |= manifest.SyncEavData;
            configuration.SyncMailsData |= manifest.SyncMailsData;
        }

        return configuration;
    }
}
