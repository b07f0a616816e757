namespace Caltevia.Empower.DataClient.Shared.Model.FileUpload;

/// <summary>
/// Content of the metadata.json file in an upload folder (JSON).
/// </summary>
public class UploadFileMetadata
{
    /// <summary>
    /// Display name of the element being saved.
    /// </summary>
    public string ElementName { get; set; }

    /// <summary>
    /// Type names of the element; the tray shows the first. Empty when the file lists none.
    /// </summary>
    public List<string> TypeNames { get; set; } = new();
}
