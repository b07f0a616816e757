namespace Caltevia.Empower.DataClient.Shared.Model.Library;

/// <summary>
/// A document of the synced library's Element collection.
/// </summary>
public class Element
{
}
