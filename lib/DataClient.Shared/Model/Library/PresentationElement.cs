namespace Caltevia.Empower.DataClient.Shared.Model.Library;

/// <summary>
/// A document of the synced library's PresentationElement collection.
/// </summary>
public class PresentationElement
{
}
