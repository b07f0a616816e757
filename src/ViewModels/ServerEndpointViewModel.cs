/*
 * Wraps one server endpoint for a selectable list, showing its name with the API version once
 * known, whether it answered, and a command to make it the default. The constructor starts an
 * online check without awaiting it; when the check finishes, IsOnline and ServerName notify the
 * view. Choosing default only raises DefaultServerSet, leaving the actual change to whoever
 * listens.
 */
using caltevia.Common.Core.Logging;
using caltevia.Common.Wpf.Mvvm.Commands;
using caltevia.Common.Wpf.Mvvm.ViewModels.Base;
using Caltevia.Empower.DataClient.AccessContracts;
using caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class ServerEndpointViewModel : ViewModelBase
{
    #region members
    private readonly IWebEndpointChecker _webEndpointChecker;
    private readonly ILogWrapper _logWrapper;
    private System.Version? _version;
    private bool _isOnline;
    #endregion

    public ServerEndpointViewModel(IServerEndpoint serverEndpoint, bool isDefault, IWebEndpointChecker webEndpointChecker, ILogWrapper logWrapper)
    {
        _webEndpointChecker = webEndpointChecker;
        _logWrapper = logWrapper;
        ServerEndpoint = serverEndpoint;
        IsDefault = isDefault;
        SetDefaultServerCommand = new RelayCommand(OnDefaultServerSet, CanSetDefaultServer);
        // The constructor returns before the check completes, so ServerName starts out as the bare
        // endpoint name.
        CheckOnlineStateAsync().DoNotAwait(_logWrapper);
    }
    
    internal async Task CheckOnlineStateAsync()
    {
        var version = await _webEndpointChecker.GetApiVersion(ServerEndpoint);
        // A null version marks the endpoint offline; _version is stored before ServerName is
        // re-notified so the refreshed label picks it up.
        IsOnline = version != null;
        _version = version;
        RaisePropertyChanged(nameof(ServerName));
    }

    public IServerEndpoint ServerEndpoint { get; }

    public string ServerName
    {
        get
        {
            try
            {
                // For example, a server called Main that reports version 2.1 reads "Main (2.1)".
                return _version != null ? $"{ServerEndpoint.ServerName} ({_version})" : ServerEndpoint.ServerName;
            }
            catch (Exception e)
            {
                _logWrapper.Error(e);
                return string.Empty;
            }

        }
    }

    public bool IsDefault { get; set; }

    public bool IsOnline
    {
        get => _isOnline;
        private set
        {
            _isOnline = value;
            RaisePropertyChanged(nameof(IsOnline));
        }
    }

    public ICommand SetDefaultServerCommand { get; }

    public event EventHandler DefaultServerSet;

    private bool CanSetDefaultServer(object o)
    {
        try
        {
            // The command is disabled for the endpoint that is already the default.
            return !IsDefault;
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
            return false;
        }
    }

    protected virtual void OnDefaultServerSet(object o)
    {
        try
        {
            DefaultServerSet?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
        }
    }
}
