namespace caltevia.empower.DataClient.Common.Contracts;

/// <summary>
/// A persisted flag: whether the first metadata sync has finished.
/// </summary>
public interface IFirstMetadataSyncFinishedService
{
    Task<bool> GetIsFirstMetadataSyncFinished();

    Task SetIsFirstMetadataSyncFinished();

    Task ResetFirstMetadataSyncFinished();
}
