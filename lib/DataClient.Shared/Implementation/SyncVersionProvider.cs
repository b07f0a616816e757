/*
 * Stores sync bookkeeping as two small files. The flag file's presence alone means a sync is
 * required, and the version file holds text that is parsed back into a Version. Writes create the
 * folder first; reads never do.
 */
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
    private const string VERSION_FILE_NAME = "SyncVersion.txt";
    private const string SYNC_REQUIRED_FILE_NAME = "SyncRequired.flag";

    private readonly IApplicationInfo _applicationInfo;
    private readonly IFileSystem _fileSystem;

    public SyncVersionProvider(IApplicationInfo applicationInfo, IFileSystem fileSystem)
    {
        _applicationInfo = applicationInfo;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Only the file's existence counts; its content is ignored.
    /// </summary>
    public bool GetIsSyncRequired() => _fileSystem.File.Exists(GetPath(SYNC_REQUIRED_FILE_NAME));

    public void SetIsSyncRequired(bool syncRequired)
    {
        if (syncRequired)
        {
            // Writing an empty file is enough to raise the flag, and an existing file is
            // overwritten.
            Write(SYNC_REQUIRED_FILE_NAME, string.Empty);
        }
        else if (GetIsSyncRequired())
        {
            // The file is deleted only when present, so clearing an absent flag does nothing.
            _fileSystem.File.Delete(GetPath(SYNC_REQUIRED_FILE_NAME));
        }
    }

    public Version GetLastSyncVersion()
    {
        var path = GetPath(VERSION_FILE_NAME);

        // A missing file or unparsable text gives null, and surrounding whitespace is trimmed, so
        // "2.1.0" followed by a newline reads as 2.1.0.
        return _fileSystem.File.Exists(path) && Version.TryParse(_fileSystem.File.ReadAllText(path).Trim(), out var version)
            ? version
            : null;
    }

    /// <summary>
    /// The version is stored as Version.ToString(), the same form that GetLastSyncVersion parses.
    /// </summary>
    public void SetLastSyncVersion(Version version) => Write(VERSION_FILE_NAME, version.ToString());

    private void Write(string fileName, string text)
    {
        // Creates the application data folder when it is absent, since writing a file into a
        // missing folder would fail.
        _fileSystem.Directory.CreateDirectory(_applicationInfo.GetApplicationDataPath(false));
        _fileSystem.File.WriteAllText(GetPath(fileName), text);
    }

    private string GetPath(string fileName) => _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(false), fileName);
}
