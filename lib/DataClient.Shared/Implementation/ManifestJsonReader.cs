using System.IO.Abstractions;
using Caltevia.Empower.DataClient.Shared.Configuration;
using Caltevia.Empower.DataClient.Shared.Contract;
using Newtonsoft.Json;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// A manifest is JSON such as <c>{"SyncEavData": true}</c>; a data kind it leaves out is off.
/// </summary>
public class ManifestJsonReader : IManifestJsonReader
{
    private readonly IFileSystem _fileSystem;

    public ManifestJsonReader(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public ProductManifestConfiguration ReadProductManifest(string path)
    {
        return JsonConvert.DeserializeObject<ProductManifestConfiguration>(_fileSystem.File.ReadAllText(path)) ?? new ProductManifestConfiguration();
    }
}
