namespace caltevia.empower.DataClient.Common.Contracts;

/// <summary>
/// Paths of the running program. Registered for the migrations; nothing calls it, so it has no members.
/// </summary>
public interface IApplicationPathProvider
{
}
