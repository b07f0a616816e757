using caltevia.Common.Wpf.Mvvm.ViewModels.Base;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;

/// <summary>
/// One upload folder in the save progress list; its path identifies it.
/// </summary>
public class SaveProgressItemViewModel : ViewModelBase
{
    private bool _isUploading;

    /// <summary>Full path of the upload folder.</summary>
    public string Path { get; set; }

    /// <summary>Name of the element being saved.</summary>
    public string Name { get; set; }

    /// <summary>Type of the element being saved; may be null.</summary>
    public string TypeString { get; set; }

    /// <summary>True once the upload of this folder started.</summary>
    public bool IsUploading
    {
        get => _isUploading;
        set
        {
            _isUploading = value;
            RaisePropertyChanged();
        }
    }
}
