using System.IO.Abstractions;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Service.Contracts.Sync;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// Keeps the version in <c>SyncVersion.txt</c> and the sync request as the flag file
/// <c>SyncRequired.flag</c>, both in the user's application data path.
/// </summary>
public class SyncVersionProvider : ISyncVersionProvider
{
    private const string VersionFileName = "SyncVersion.txt";
    private const string SyncRequiredFileName = "SyncRequired.flag";

    private readonly IApplicationInfo _applicationInfo;
    private readonly IFileSystem _fileSystem;

    public SyncVersionProvider(IApplicationInfo applicationInfo, IFileSystem fileSystem)
    {
        _applicationInfo = applicationInfo;
        _fileSystem = fileSystem;
    }

    public bool GetIsSyncRequired() => _fileSystem.File.Exists(GetPath(SyncRequiredFileName));

    public void SetIsSyncRequired(bool syncRequired)
    {
        if (syncRequired)
        {
            Write(SyncRequiredFileName, string.Empty);
        }
        else if (GetIsSyncRequired())
        {
            _fileSystem.File.Delete(GetPath(SyncRequiredFileName));
        }
    }

    public Version GetLastSyncVersion()
    {
        var path = GetPath(VersionFileName);

        return _fileSystem.File.Exists(path) && Version.TryParse(_fileSystem.File.ReadAllText(path).Trim(), out var version)
            ? version
            : null;
    }

    public void SetLastSyncVersion(Version version) => Write(VersionFileName, version.ToString());

    private void Write(string fileName, string text)
    {
        _fileSystem.Directory.CreateDirectory(_applicationInfo.GetApplicationDataPath(false));
        _fileSystem.File.WriteAllText(GetPath(fileName), text);
    }

    private string GetPath(string fileName) => _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(false), fileName);
}
