namespace Caltevia.Empower.DataClient.Shared.Model;

/// <summary>
/// A feature of the feature tree.
/// </summary>
public class FeatureTreeElement
{
    public string Id { get; set; }

    public string Name { get; set; }

    public bool IsEnabled { get; set; }

    public List<string> ProductIds { get; set; }

    public List<string> SolutionIds { get; set; }
}
