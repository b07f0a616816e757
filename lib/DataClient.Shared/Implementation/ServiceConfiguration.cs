using System.IO.Abstractions;
using System.Xml;
using System.Xml.Linq;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;

namespace Caltevia.Empower.DataClient.Shared.Implementation;

/// <summary>
/// Reads RemoteServiceConfig.xml:
/// <code>
/// &lt;RemoteServiceConfig ActiveServer="Production"&gt;
///   &lt;ServerEndpoint Name="Production" Url="https://empower.example.com/" /&gt;
///   &lt;ServerEndpoint Name="Offline" IsLocal="true" /&gt;
/// &lt;/RemoteServiceConfig&gt;
/// </code>
/// The file is looked up in the user's, then in the machine-wide application data folder. Its path and
/// content are cached until <see cref="InvalidateConfigurationFileDirectory"/>.
/// </summary>
public class ServiceConfiguration : IServiceConfiguration, IServiceConfigurationInvalidator
{
    private const string CONFIGURATION_FILE_NAME = "RemoteServiceConfig.xml";

    private readonly IApplicationInfo _applicationInfo;
    private readonly IFileSystem _fileSystem;
    private readonly ILogWrapper _logWrapper;
    private readonly object _lock = new();

    private string _configurationFile;
    private List<ServerEndpoint> _endpoints;
    private string _activeServerName;

    public ServiceConfiguration(IApplicationInfo applicationInfo, IFileSystem fileSystem, ILogWrapper logWrapper)
    {
        _applicationInfo = applicationInfo;
        _fileSystem = fileSystem;
        _logWrapper = logWrapper;
    }

    /// <summary>
    /// Full path of RemoteServiceConfig.xml, or null when neither folder has one. Only a found path is cached.
    /// </summary>
    public string ConfigurationFileDirectory
    {
        get
        {
            lock (_lock)
            {
                return _configurationFile ??= FindConfigurationFile();
            }
        }
    }

    /// <summary>
    /// &lt;local application data&gt;/empower/data/&lt;active ServerName&gt;, or null without an active endpoint.
    /// </summary>
    public string ActiveServerSyncDirectory
    {
        get
        {
            var activeEndpoint = GetActiveServerEndpoint();

            return activeEndpoint == null
                ? null
                : _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(false), "data", activeEndpoint.ServerName);
        }
    }

    public string WebBrowserCoreCacheDirectory => _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(false), "WebBrowserCache");

    /// <summary>
    /// The endpoint named by the ActiveServer attribute, or null.
    /// </summary>
    public IServerEndpoint GetActiveServerEndpoint(ConfigCacheMode cacheMode = ConfigCacheMode.Local)
    {
        lock (_lock)
        {
            Load(cacheMode);

            return _endpoints.FirstOrDefault(e => e.ServerName == _activeServerName);
        }
    }

    public IEnumerable<IServerEndpoint> GetServerEndpoints(ConfigCacheMode cacheMode)
    {
        lock (_lock)
        {
            Load(cacheMode);

            return _endpoints.ToList();
        }
    }

    /// <summary>
    /// Writes the ActiveServer attribute, keeping the rest of the content (an XML declaration is always written), then
    /// drops the cached content.
    /// </summary>
    public void SetActiveServer(string serverName)
    {
        lock (_lock)
        {
            var file = (_configurationFile ??= FindConfigurationFile()) ?? throw new FileNotFoundException("No service configuration was found.", CONFIGURATION_FILE_NAME);
            XDocument document;
            using (var stream = _fileSystem.File.OpenRead(file))
            {
                document = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
            }

            document.Root.SetAttributeValue("ActiveServer", serverName);
            using var buffer = new MemoryStream();
            document.Save(buffer, SaveOptions.DisableFormatting);
            _fileSystem.File.WriteAllBytes(file, buffer.ToArray());
            _endpoints = null;
            _activeServerName = null;
        }
    }

    public void InvalidateConfigurationFileDirectory()
    {
        lock (_lock)
        {
            _configurationFile = null;
            _endpoints = null;
            _activeServerName = null;
        }
    }

    private string FindConfigurationFile()
    {
        foreach (var global in new[] { false, true })
        {
            var path = _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(global), CONFIGURATION_FILE_NAME);
            if (_fileSystem.File.Exists(path))
            {
                return path;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the file unless its content is cached and the cache may be used. A missing or unreadable file
    /// gives no endpoints; entries without a Name are skipped.
    /// </summary>
    private void Load(ConfigCacheMode cacheMode)
    {
        if (_endpoints != null && cacheMode == ConfigCacheMode.Local)
        {
            return;
        }

        _endpoints = new List<ServerEndpoint>();
        _activeServerName = null;

        var file = _configurationFile ??= FindConfigurationFile();
        if (file == null || !_fileSystem.File.Exists(file))
        {
            return;
        }

        try
        {
            using var stream = _fileSystem.File.OpenRead(file);
            var root = XDocument.Load(stream).Root;

            _activeServerName = (string)root?.Attribute("ActiveServer");
            foreach (var element in root?.Elements("ServerEndpoint") ?? [])
            {
                var name = (string)element.Attribute("Name");
                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }

                bool.TryParse((string)element.Attribute("IsLocal"), out var isLocal);
                _endpoints.Add(new ServerEndpoint(name, (string)element.Attribute("Url"), isLocal));
            }
        }
        catch (Exception e) when (e is XmlException or IOException or UnauthorizedAccessException)
        {
            _logWrapper.Error(e, "The service configuration could not be read.");
            _endpoints.Clear();
            _activeServerName = null;
        }
    }
}
