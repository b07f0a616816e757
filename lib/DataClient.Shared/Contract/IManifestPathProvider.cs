namespace Caltevia.Empower.DataClient.Shared.Contract;

/// <summary>
/// The folders where product manifests may lie.
/// </summary>
public interface IManifestPathProvider
{
    IEnumerable<string> GetPossibleManifestDirectories();
}
