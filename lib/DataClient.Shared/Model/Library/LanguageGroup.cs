namespace Caltevia.Empower.DataClient.Shared.Model.Library;

/// <summary>
/// A document of the synced library's LanguageGroup collection: elements that are language versions of each other.
/// </summary>
public class LanguageGroup
{
    public List<string> ElementIds { get; set; }
}
