namespace Caltevia.Empower.DataClient.Shared.Model.Library;

/// <summary>
/// A document of the synced library's Signature collection.
/// </summary>
public class Signature
{
    public string TemplateElementId { get; set; }
}
