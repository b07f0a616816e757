/*
 * Backs the default sync status view with display strings built on demand: the last sync time as
 * an absolute and a relative text, the active server name, the element count from the local
 * database and the combined size of the sync directory. Each getter reads its source afresh
 * through the service configuration, the registry accessor, the file system abstraction or a
 * LiteDB file. Each getter catches every exception, logs it and falls back to an empty string or
 * "n/a". Only the relative time is pushed to the view again, when the sync window becomes visible.
 */
using System.IO.Abstractions;
using System.Windows.Input;
using Humanizer;
using Humanizer.Bytes;
using Humanizer.Localisation;
using LiteDB;
using Caltevia.Empower.DataClient.AccessContracts;
using Caltevia.Empower.DataClient.Service;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Model.Library;
using Caltevia.Empower.DataClient.Sync.Events;
using Caltevia.Empower.DataClient.Sync.Properties;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class DefaultControlViewModel : HostedControlBaseViewModel
{
    #region members
    
    private readonly ILogWrapper _logWrapper;
    private readonly IRegistryAccessor _registryAccessor;
    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly IFileSystem _fileSystem;
    private readonly IRegisterSyncUiEvents _registerSyncUiEvents;
    /// <summary>
    /// Strips paths and URLs from exception messages and file paths before they are written to the
    /// log.
    /// </summary>
    private readonly IStringAnonymizer _stringAnonymizer;

    #endregion
    public DefaultControlViewModel(ICommand syncCommand, IRegistryAccessor registryAccessor, 
        IServiceConfiguration serviceConfiguration, ILogWrapper logWrapper, IFileSystem fileSystem,
        IRegisterSyncUiEvents registerSyncUiEvents, IStringAnonymizer stringAnonymizer)
    {
        _registryAccessor = registryAccessor;
        _serviceConfiguration = serviceConfiguration;
        _logWrapper = logWrapper;
        SyncCommand = syncCommand;
        _fileSystem = fileSystem;
        _registerSyncUiEvents = registerSyncUiEvents;
        _stringAnonymizer = stringAnonymizer;
        // Subscribing here lets RefreshReadableTimeString re-notify the relative time whenever the
        // window is shown, since a text like "5 minutes ago" goes stale while the view stays
        // hidden.
        _registerSyncUiEvents.SyncWindowVisibilityChanged += RefreshReadableTimeString;
    }

    public ICommand SyncCommand { get; }
    public override string Title => SyncResources.Sync_Title_FirstSync;

    public string LastSyncDateString
    {
        get
        {
            try
            {
                var lastSyncDate = GetLastSyncDate();
                // GetLastSyncDate yields null when no date is stored, and comparing that nullable
                // to default tests for null, so an unsynced server shows an empty string instead
                // of a formatted date.
                return lastSyncDate == default ? string.Empty : string.Format(Thread.CurrentThread.CurrentUICulture,SyncResources.Sync_DefaultView_LastSync, lastSyncDate);
            }
            catch (Exception e)
            {
                _logWrapper.Error(e);
                return string.Empty;
            }
        }
    }

    public string ReadableTimeSinceLastSyncString
    {
        get
        {
            try
            {
                var lastSyncDate = GetLastSyncDate();
                // utcDate false matches GetLastSyncDate, which has already converted the stored
                // value to local time; the humanized phrase is then inserted into the resource
                // text.
                return lastSyncDate == default ? string.Empty : string.Format(SyncResources.Sync_DefaultView_LastSyncRelative, lastSyncDate.Humanize(utcDate: false, culture: Thread.CurrentThread.CurrentUICulture));
            }
            catch (Exception e)
            {
                _logWrapper.Error(e);
                return string.Empty;
            }
        }
    }

    public string SyncServerName
    {
        get
        {
            try
            {
                var activeServerEndpoint = _serviceConfiguration.GetActiveServerEndpoint();
                // A null endpoint gives an empty string; otherwise the name is placed into the
                // resource's server label.
                return activeServerEndpoint != null ? string.Format(SyncResources.Sync_DefaultView_SyncServer, activeServerEndpoint.ServerName) : string.Empty;
            }
            catch (Exception e)
            {
                // The anonymized message is logged instead of the exception itself, because the
                // message may carry the server's path or URL.
                _logWrapper.Error(_stringAnonymizer.TryAnonymizePathOrUrl(e.Message));
                return string.Empty;
            }
        }
    }

    public string SyncServerNameSimple
    {
        get
        {
            try
            {
                var activeServerEndpoint = _serviceConfiguration.GetActiveServerEndpoint();
                // Same lookup as SyncServerName but returns the bare name without the resource
                // text.
                return activeServerEndpoint != null ? activeServerEndpoint.ServerName : string.Empty;
            }
            catch (Exception e)
            {
                _logWrapper.Error(_stringAnonymizer.TryAnonymizePathOrUrl(e.Message));
                return string.Empty;
            }
        }
    }

    public string ElementCountString
    {
        get
        {
            try
            {
                var pathToDatabase = GetPathToCurrentSyncDbFile();
                // The database file is expected directly in the active sync directory; a missing
                // file is logged and shown as "n/a" without opening LiteDB.
                if (!_fileSystem.File.Exists(pathToDatabase))
                {
                    _logWrapper.Error("The database at {0} could not be found.", _stringAnonymizer.TryAnonymizePathOrUrl(pathToDatabase));
                    return "n/a";
                }

                var countFromSyncDatabase = GetCollectionCountInSyncDatabase(pathToDatabase, nameof(Element));
                // Null means the Element collection does not exist yet, which is shown as "n/a"
                // rather than 0.
                return countFromSyncDatabase != null ? countFromSyncDatabase.Value.ToString() : "n/a";
            }
            catch (Exception e)
            {
                _logWrapper.Error(_stringAnonymizer.TryAnonymizePathOrUrl(e.Message));
                return "n/a";
            }
        }
    }

    public string CombinedElementSizeString
    {
        get
        {
            try
            {
                return GenerateCombinedElementsSizeString();
            }
            catch (Exception e)
            {
                _logWrapper.Error(_stringAnonymizer.TryAnonymizePathOrUrl(e.Message));
                return "n/a";
            }
        }
    }

    /// <summary>
    /// Only a change to visible triggers the notification; hiding the window does nothing.
    /// </summary>
    private void RefreshReadableTimeString(bool isVisible)
    {
        try
        {
            if (isVisible)
            {
                RaisePropertyChanged(nameof(ReadableTimeSinceLastSyncString));
            }
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
        }
    }
    private string GenerateCombinedElementsSizeString()
    {
        var pathToCurrentSyncDirectory = GetPathToCurrentSyncDirectory();
        // An unset sync directory yields "n/a" before any file system access.
        if (String.IsNullOrEmpty(pathToCurrentSyncDirectory))
        {
            return "n/a";
        }
        var totalElementSizeInBytes = CalculateSizeOfSyncDirectoryInBytes(pathToCurrentSyncDirectory);
        return CreateReadableSizeStringFromBytes(totalElementSizeInBytes);
    }

    private string GetPathToCurrentSyncDirectory()
    {
        return _serviceConfiguration.ActiveServerSyncDirectory;
    }

    /// <summary>
    /// The total is the files directly in the root plus everything under each top-level
    /// subdirectory except one named Output. Example: 1,000 bytes of root files, a Data folder
    /// holding 4,000 bytes in nested files and an Output folder of 10,000 bytes give 5,000.
    /// </summary>
    private long CalculateSizeOfSyncDirectoryInBytes(string pathToSyncDirectory)
    {
        var subdirectories = GetAllTopLevelSubdirectoriesOfDirectory(pathToSyncDirectory);
        subdirectories = ExcludeOutputDirectoryFromDirectories(subdirectories);

        var rootDirectorySize = CalculateSizeOfDirectoryWithoutSubdirectories(pathToSyncDirectory);
        var subdirectoriesSize = CalculateTotalSizeOfDirectories(subdirectories);
        return rootDirectorySize + subdirectoriesSize;
    }

    private string[] GetAllTopLevelSubdirectoriesOfDirectory(string pathToDirectory)
    {
        return _fileSystem.Directory.GetDirectories(pathToDirectory, "*", SearchOption.TopDirectoryOnly);
    }

    private string[] ExcludeOutputDirectoryFromDirectories(string[] directories)
    {
        return directories
            .Where(d => _fileSystem.DirectoryInfo.FromDirectoryName(d).Name != "Output")
            .ToArray();
    }

    private long CalculateTotalSizeOfDirectories(string[] pathsToDirectories)
    {
        long totalSize = 0;
        foreach (var pathToSubdirectory in pathsToDirectories)
        {
            totalSize += CalculateTotalSizeOfDirectory(pathToSubdirectory);
        }
        return totalSize;
    }

    private long CalculateTotalSizeOfDirectory(string pathToDirectory)
    {
        // AllDirectories makes this recursive, so every nested folder of a kept subdirectory is
        // included in full.
        return _fileSystem.Directory.GetFiles(pathToDirectory, "*", SearchOption.AllDirectories).Sum(f => _fileSystem.FileInfo.FromFileName(f).Length);
    }

    private long CalculateSizeOfDirectoryWithoutSubdirectories(string pathToDirectory)
    {
        // TopDirectoryOnly keeps root files from being counted a second time alongside the
        // subdirectory totals.
        return _fileSystem.Directory.GetFiles(pathToDirectory, "*", SearchOption.TopDirectoryOnly).Sum(f => _fileSystem.FileInfo.FromFileName(f).Length);
    }

    private string CreateReadableSizeStringFromBytes(long bytes)
    {
        var size = new ByteSize(bytes);
        // ByteSize picks the largest unit with a whole-number value and "#.#" keeps at most one
        // decimal, so 1,536 bytes becomes "1.5 KB".
        return size.ToString("#.#");
    }

    private string GetPathToCurrentSyncDbFile()
    {
        var pathToCurrentSyncDirectory = GetPathToCurrentSyncDirectory();
        if (String.IsNullOrEmpty(pathToCurrentSyncDirectory))
        {
            // Null signals that no sync directory is configured.
            return null;
        }
        return _fileSystem.Path.Combine(pathToCurrentSyncDirectory, "empower.db");
    }

    private int? GetCollectionCountInSyncDatabase(string pathToDatabase, string collectionName)
    {
        // The database is opened for each read and disposed when the method returns, so no handle
        // stays open between refreshes.
        using var db = new LiteDatabase(pathToDatabase);
        if (!db.CollectionExists(collectionName))
        {
            return null;
        }
        var coll = db.GetCollection<Element>(collectionName);
        return coll.Count();
    }

    private DateTime? GetLastSyncDate()
    {
        // Dates are looked up by the active server's name, so switching servers changes which date
        // is shown.
        var lastSyncDate = _registryAccessor.GetLastSyncDate(_serviceConfiguration.GetActiveServerEndpoint().ServerName);
        // MinValue is treated like a missing entry, and real dates are converted to local time for
        // display.
        return lastSyncDate is null || lastSyncDate.Value == DateTime.MinValue ? null : lastSyncDate.Value.ToLocalTime();
    }
}
