namespace Caltevia.Empower.DataClient.Shared.Model.Library;

/// <summary>
/// A document of the synced library's TextContent collection.
/// </summary>
public class TextContent
{
    public string BinarySetId { get; set; }
}
