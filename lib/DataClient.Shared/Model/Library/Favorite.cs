namespace Caltevia.Empower.DataClient.Shared.Model.Library;

/// <summary>
/// A document of the synced library's Favorite collection.
/// </summary>
public class Favorite
{
}
