namespace Caltevia.Empower.DataClient.Shared.Model.Library;

/// <summary>
/// A document of the synced library's Folder collection.
/// </summary>
public class Folder
{
}
