namespace Caltevia.Empower.DataClient.Sync.Properties;

/// <summary>
///     Defines one of states types
/// </summary>
public enum AssertionConditionType
{
    /// <summary>
    ///     Is true
    /// </summary>
    IS_TRUE,

    /// <summary>
    ///     Is false
    /// </summary>
    IS_FALSE,

    /// <summary>
    ///     Is null
    /// </summary>
    IS_NULL,

    /// <summary>
    ///     Is not null
    /// </summary>
    IS_NOT_NULL
}
