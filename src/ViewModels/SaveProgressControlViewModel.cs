/*
 * Tracks the items waiting to be saved in an observable collection and keeps a count text in step
 * with it, under the running title. The constructor sets the text to nothing-to-save and then
 * subscribes to the collection. From then on every add, remove or reset recomputes the text from
 * the current count.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Sync.Properties;

namespace Caltevia.Empower.DataClient.Sync.ViewModels;
public class SaveProgressControlViewModel : HostedControlBaseViewModel
{
    #region members

    private string _noOfFilesToUploadText;
    private readonly ILogWrapper _logWrapper;

    #endregion

    public SaveProgressControlViewModel(ILogWrapper logWrapper)
    {
        _logWrapper = logWrapper;
        NoOfFilesToUploadText = SyncResources.Sync_NothingToSave;
        ItemsToUpload = new ObservableCollection<SaveProgressItemViewModel>();
        ItemsToUpload.CollectionChanged += ItemsToUpload_CollectionChanged;
    }

    public override string Title => SyncResources.Sync_Title_Running;
    public string NoOfFilesToUploadText
    {
        get => _noOfFilesToUploadText;
        set
        {
            try
            {
                // Equal values return early, so a recomputed but unchanged text raises no
                // PropertyChanged.
                if (value == _noOfFilesToUploadText) return;
                _noOfFilesToUploadText = value;
                RaisePropertyChanged(nameof(NoOfFilesToUploadText));
            }
            catch (Exception e)
            {
                _logWrapper.Error(e);
            }
        }
    }
    public ObservableCollection<SaveProgressItemViewModel> ItemsToUpload
    {
        get;
        set;
    }

    /// <summary>
    /// Reads ItemsToUpload.Count instead of the event arguments, so every kind of collection change
    /// is handled the same way.
    /// </summary>
    private void ItemsToUpload_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        try
        {
            // An emptied list returns to "nothing to save".
            if (ItemsToUpload.Count > 1)
            {
                // For example, three items give the plural resource text with 3 filled in, while
                // exactly one uses the separate singular text that has no number.
                NoOfFilesToUploadText = string.Format(SyncResources.Sync_SavingElements, ItemsToUpload.Count);
            }
            else if (ItemsToUpload.Count == 1)
            {
                NoOfFilesToUploadText = SyncResources.Sync_SavingElement;
            }
            else
            {
                NoOfFilesToUploadText = SyncResources.Sync_NothingToSave;
            }
        }
        catch (Exception ex)
        {
            _logWrapper.Error(ex);
        }
    }
}
