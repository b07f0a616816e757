namespace Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

/// <summary>
/// Maps the old feature ToId to the new feature FromId; an empty ToId adds FromId as a new
/// enabled feature, an empty FromId drops ToId.
/// </summary>
public class FeatureTreeVersionMappingElement
{
    public string FromId { get; set; }

    public string ToId { get; set; }
}
