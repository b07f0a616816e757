namespace Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

/// <summary>
/// A feature tree migration script: <c>{"Mappings":[{"FromId":"new id","ToId":"old id"}]}</c>.
/// </summary>
public class FeatureTreeVersionMapping
{
    public List<FeatureTreeVersionMappingElement> Mappings { get; set; }
}
