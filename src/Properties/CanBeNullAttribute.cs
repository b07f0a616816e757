using System;

namespace Caltevia.Empower.DataClient.Sync.Properties;

/// <summary>
///     Indicates that the value of the marked element could be <c>null</c> sometimes.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
public sealed class CanBeNullAttribute : Attribute
{
}
