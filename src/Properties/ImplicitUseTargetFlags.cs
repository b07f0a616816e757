using System;
using System.Diagnostics.CodeAnalysis;

namespace Caltevia.Empower.DataClient.Sync.Properties;

/// <summary>
///     Specify what is considered to be used implicitly when marked with
///     <see cref="JetBrains.Annotations.MeansImplicitUseAttribute" /> or <see cref="JetBrains.Annotations.UsedImplicitlyAttribute" />
/// </summary>
[Flags]
public enum ImplicitUseTargetFlags
{
    /// <summary>Members of type used implicitly if type is used (accessed, assigned, instantiated and etc).</summary>
    Default = Itself,

    /// <summary>Members of attribute used implicitly if attribute is used (applied, accessed, assigned, instantiated and etc).</summary>
    Itself = 1,

    /// <summary>Members of target entity used implicitly (when attribute applied to the class and etc).</summary>
    Members = 2,

    /// <summary>Target entity and its members used implicitly.</summary>
    WithMembers = Itself | Members
}
