using System;

namespace Caltevia.Empower.DataClient.Sync.Properties;

/// <summary>
///     Indicates that the value of the marked element can never be <c>null</c>.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
public sealed class NotNullAttribute : Attribute
{
}
